/*
 * Declares a handler signature that receives server, database, schema, table and connection string
 * as strings.
 */
using System;

namespace MireRex.SSMSTools2019.Menus.ObjectExplorer
{
    public delegate void ObjectExplorerMenuClick(String Server, String Database, String Schema, String Table, String ConnectionString);


}
