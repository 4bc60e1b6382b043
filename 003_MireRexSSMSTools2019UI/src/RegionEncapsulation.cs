using System;

namespace MireRex.SSMSTools2019.UI
{
    /// <summary>
    /// The region text that frmEcapsulateCodeInRegion puts in place of the selection. The markers
    /// are those DefaultHeader.CompleteHeader writes and 004's RegionController maps.
    /// </summary>
    public static class RegionEncapsulation
    {
        /// <summary>
        /// Each marker gets a line of its own. Code that already ends with a line break (whole
        /// lines selected) keeps it after the closing marker, so the next line stays apart.
        /// </summary>
        public static string Encapsulate(string RegionName, string Code)
        {
            if (Code.EndsWith("\n"))
                return String.Format("/*region {0}*/\r\n{1}/*endregion*/\r\n", RegionName, Code);

            return String.Format("/*region {0}*/\r\n{1}\r\n/*endregion*/", RegionName, Code);
        }
    }
}
