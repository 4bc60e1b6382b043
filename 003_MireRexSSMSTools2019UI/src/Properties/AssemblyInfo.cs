[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MireRex.SSMSTools2019.Tests")]
