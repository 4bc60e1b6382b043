/*
 * Handles the add-in's editor commands that work on the active query window's text selection. The
 * server-based commands split the selected name into database, schema and object parts. If the
 * selection names a database, it wins over the one read from the window caption. They then either
 * query the server directly or pass a connection string and resource query texts to a form. The
 * programmability command reads two result sets from one reader: the first sets the object type,
 * and the second goes to one of three builders that write a runnable call script over the
 * selection. Every handler reports failures in an error message box.
 */
using EnvDTE;
using EnvDTE80;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell;
using MireRex.SSMSTools2019.Properties;
using MireRex.SSMSTools2019.SaveFiles;
using MireRex.SSMSTools2019.Support;
using MireRex.SSMSTools2019.UI;
using PoorMansTSqlFormatterLib;
using PoorMansTSqlFormatterLib.Formatters;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace MireRex.SSMSTools2019.Menus
{
    public static partial class MenuController
    {
        /// <summary>
        /// Replaces a selected function or procedure name with a script that declares one variable
        /// per parameter, sets each to NULL and calls the object. One reader carries both result
        /// sets of the info query. This method consumes the first set, which describes the object,
        /// and then moves to the second set before passing the reader by reference to the matching
        /// builder. Every failure, including the "no text selected" and "not found" cases, ends in
        /// the same error message box, and the editor text is left unchanged until a call script
        /// has been built.
        /// </summary>
        private static void onClickPrepareFunctionsAndProcedures(CommandBarButton cntrl, ref bool cancel)
        {
            SqlConnection Conn = null;
            SqlCommand Command = null;
            SqlDataReader Data = null;
            TextSelection objSelection = null;
            string strDatabase = null;
            string strObjectDatabase = null;
            string strSchemaName = null;
            string strProgrammabilityName = null;
            // These start-up ordinals are only placeholders; the real positions are looked up by
            // column name once the first result set is known to have rows.
            int OBJECT_TYPE_Idx = 0;
            int OBJECT_NAME_Idx = 1;
            int OBJECT_SCHEMA_Idx = 2;
            string strProgrammabilityType = null;
            string strProgrammabilityCall = null;

            try
            {
                objSelection = (TextSelection)_applicationObject.ActiveDocument.Selection;

                // Empty and whitespace-only selections both fall through to the same "There is no
                // text selected." error.
                if (!string.IsNullOrEmpty(objSelection.Text))
                {
                    if (objSelection.Text.Trim().Length > 0)
                    {
                        strProgrammabilityName = objSelection.Text;
                        // The selection is first narrowed in place to the object reference. It is
                        // then split into optional database and schema parts plus the bare name,
                        // and the bare name overwrites strProgrammabilityName.
                        DataServerFunctions.GetOnlyTheObject(ref strProgrammabilityName);
                        DataServerFunctions.SplitObject(strProgrammabilityName, out strObjectDatabase, out strSchemaName, out strProgrammabilityName);

                        // The caption-derived database is the default. A database part given in
                        // the selection, even one that differs from the window's database, takes
                        // priority so the lookup runs in that database.
                        strDatabase = DataServerFunctions.GetDatabaseNameFromCaption(_applicationObject.ActiveWindow.Caption);
                        if (!string.IsNullOrEmpty(strObjectDatabase))
                        {
                            if (strObjectDatabase.Trim().Length > 0)
                            {
                                strDatabase = strObjectDatabase;
                            }
                        }

                        // The connection targets the resolved database, not necessarily the one
                        // the query window is attached to.
                        Conn = DataServerFunctions.GetConnection((ScriptFactory)ServiceCache.ScriptFactory, strDatabase, true);
                        try
                        {
                            // Any open failure is replaced by one fixed message, so the underlying
                            // server error text is not shown to the user.
                            Conn.Open();
                        }
                        catch
                        {
                            throw new Exception("Wasn't possible to establish a connection with the Server.");
                        }

                        // The resource query is a format string whose first two placeholders
                        // receive the parameter names. Schema and object name therefore travel as
                        // SQL parameters rather than being spliced into the query text.
                        Command = new SqlCommand(string.Format(Resources.ProcedureAndFunctionInfo, "@SelectedSchema", "@SelectedObject"), Conn);
                        // A missing schema or name is sent as an empty string instead of null,
                        // because AddWithValue with a null value would leave the parameter without
                        // a usable value.
                        Command.Parameters.AddWithValue("@SelectedSchema", strSchemaName ?? "");
                        Command.Parameters.AddWithValue("@SelectedObject", strProgrammabilityName ?? "");
                        Data = Command.ExecuteReader();
                        // No rows in the first result set means the object was not found or cannot
                        // be seen with the current login, and both cases produce the same message.
                        if (Data.HasRows)
                        {
                            OBJECT_TYPE_Idx = Data.GetOrdinal("OBJECT_TYPE");
                            OBJECT_NAME_Idx = Data.GetOrdinal("OBJECT_NAME");
                            OBJECT_SCHEMA_Idx = Data.GetOrdinal("OBJECT_SCHEMA");
                            // If several rows come back, the last row decides the type, schema and
                            // name. Empty schema or name columns keep the values parsed from the
                            // selection. For example, a selection "GetTotal" with no schema is
                            // upgraded to the schema the server reports.
                            while (Data.Read())
                            {
                                strSchemaName = !string.IsNullOrEmpty(Data.GetString(OBJECT_SCHEMA_Idx)) ? Data.GetString(OBJECT_SCHEMA_Idx) : strSchemaName;
                                strProgrammabilityName = !string.IsNullOrEmpty(Data.GetString(OBJECT_NAME_Idx)) ? Data.GetString(OBJECT_NAME_Idx) : strProgrammabilityName;
                                // An empty type column yields "", which later routes to the
                                // "doesn't exist" error instead of the unsupported-type error.
                                strProgrammabilityType = !string.IsNullOrEmpty(Data.GetString(OBJECT_TYPE_Idx)) ? Data.GetString(OBJECT_TYPE_Idx) : "";
                            }
                            // This advances the reader to the second result set. The builders read
                            // their parameter rows from it by column name, so skipping this call
                            // would make them read the object rows instead.
                            Data.NextResult();

                            if (!string.IsNullOrEmpty(strProgrammabilityType))
                            {
                                if (strProgrammabilityType.Trim().Length > 0)
                                {
                                    // The match ignores surrounding spaces and letter case. Any
                                    // other type code is reported as an error.
                                    switch (strProgrammabilityType.Trim().ToLower())
                                    {
                                        case "fn":
                                            // The reader is passed by reference and is still open
                                            // and positioned on the parameter result set. The
                                            // builders consume its rows but never close it, so
                                            // cleanup stays in this method's finally block.
                                            strProgrammabilityCall = GetScalarFuncionCall(strSchemaName, strProgrammabilityName, ref Data);
                                            break;
                                        case "tf":
                                            strProgrammabilityCall = GetTableFuncionCall(strSchemaName, strProgrammabilityName, ref Data);
                                            break;
                                        case "p":
                                            strProgrammabilityCall = GetProcedureCall(strSchemaName, strProgrammabilityName, ref Data);
                                            break;
                                        default:
                                            throw new Exception("The selected object type is not supported.");
                                    }
                                }
                                else
                                    throw new Exception("Programmability Object doesn’t exist or you don’t have rights to read it.");
                            }
                            else
                                throw new Exception("Programmability Object doesn’t exist or you don’t have rights to read it.");

                            // The selection is deleted only after a call script has been produced,
                            // so any earlier exception leaves the user's text untouched.
                            objSelection.Delete();
                            objSelection.Insert(strProgrammabilityCall, 1);
                        }
                        else
                            throw new Exception("Programmability Object doesn’t exist or you don’t have rights to read it.");
                    }
                    else
                        throw new Exception("There is no text selected.");
                }
                else
                    throw new Exception("There is no text selected.");
            }
            catch (Exception ex)
            {
                // Messages from the type checks above and from lower-level errors both surface
                // here, in a single OK-only dialog.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The reader is closed before the command and the connection are disposed, the
                // reverse of the order in which they were created.
                if (Data != null)
                {
                    if (!Data.IsClosed)
                        Data.Close();
                    Data.Dispose();
                }
                if (Command != null)
                    Command.Dispose();
                if (Conn != null)
                {
                    if (Conn.State != ConnectionState.Closed || Conn.State != ConnectionState.Broken)
                        Conn.Close();
                    Conn.Dispose();
                }
                if (strDatabase != null)
                    GC.ReRegisterForFinalize(strDatabase);
                if (strObjectDatabase != null)
                    GC.ReRegisterForFinalize(strObjectDatabase);
                if (strSchemaName != null)
                    GC.ReRegisterForFinalize(strSchemaName);
                if (strProgrammabilityName != null)
                    GC.ReRegisterForFinalize(strProgrammabilityName);
                if (strProgrammabilityType != null)
                    GC.ReRegisterForFinalize(strProgrammabilityType);
                GC.ReRegisterForFinalize(OBJECT_TYPE_Idx);
                GC.ReRegisterForFinalize(OBJECT_NAME_Idx);
                GC.ReRegisterForFinalize(OBJECT_SCHEMA_Idx);
            }
        }

        private static string GetScalarFuncionCall(string SchemaName, string ProgrammabilityName, ref SqlDataReader Reader)
        {
            //FUNCTION Decleration Section start
            //FUNCTION Decleration Section Declaring Variables
            string strScalarFuncionCall = null;
            System.Text.StringBuilder strVariables = null;
            System.Text.StringBuilder strDefaultValues = null;
            System.Text.StringBuilder strMembersCall = null;
            int OBJECT_TYPE_Idx = 0;
            int OBJECT_NAME_Idx = 1;
            int OBJECT_SCHEMA_Idx = 2;
            int PARAMETER_NAME_Idx = 3;
            int VARIABLE_NAME_Idx = 4;
            int DATA_TYPE_Idx = 5;
            int PARAMETER_MODE_Idx = 6;
            int ORDINAL_POSITION_Idx = 7;

            //FUNCTION Decleration Section Instantiate Varialbes
            try
            {
                strVariables = new System.Text.StringBuilder();
                strDefaultValues = new System.Text.StringBuilder();
                strMembersCall = new System.Text.StringBuilder();
                // With no parameter rows, the result still holds the blank DECLARE/SET sections
                // and an empty argument list, such as "SELECT dbo.F();".
                if (Reader.HasRows)
                {
                    OBJECT_TYPE_Idx = Reader.GetOrdinal("OBJECT_TYPE");
                    OBJECT_NAME_Idx = Reader.GetOrdinal("OBJECT_NAME");
                    OBJECT_SCHEMA_Idx = Reader.GetOrdinal("OBJECT_SCHEMA");
                    PARAMETER_NAME_Idx = Reader.GetOrdinal("PARAMETER_NAME");
                    VARIABLE_NAME_Idx = Reader.GetOrdinal("VARIABLE_NAME");
                    DATA_TYPE_Idx = Reader.GetOrdinal("DATA_TYPE");
                    PARAMETER_MODE_Idx = Reader.GetOrdinal("PARAMETER_MODE");
                    ORDINAL_POSITION_Idx = Reader.GetOrdinal("ORDINAL_POSITION");

                    // GetString throws on a database NULL, so every column read in this loop must
                    // hold a string value; such an exception lands in this method's catch.
                    while (Reader.Read())
                    {
                        // Rows with an empty or blank PARAMETER_NAME are skipped entirely: they
                        // add no DECLARE, no SET and no argument.
                        if (!string.IsNullOrEmpty(Reader.GetString(PARAMETER_NAME_Idx)))
                        {
                            if (Reader.GetString(PARAMETER_NAME_Idx).Trim().Length > 0)
                            {
                                //Declaring all Parameter 
                                strVariables.AppendFormat("DECLARE {0} AS {1};\r\n",
                                                         !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME_Idx)) ? Reader.GetString(VARIABLE_NAME_Idx) : "",
                                                         !string.IsNullOrEmpty(Reader.GetString(DATA_TYPE_Idx)) ? Reader.GetString(DATA_TYPE_Idx) : "");

                                //Initializing Values to Null
                                strDefaultValues.AppendFormat("SET {0} = NULL;\r\n",
                                                         !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME_Idx)) ? Reader.GetString(VARIABLE_NAME_Idx) : "");

                                //Assigning Members of ExecuteCommand
                                if (strMembersCall.ToString().Length > 0)
                                    strMembersCall.Append(", ");

                                // Arguments are positional, so their order is the reader's row
                                // order. The comma goes in before every argument except the first,
                                // which gives "@a, @b" with no trailing separator.
                                strMembersCall.AppendFormat("{0}", !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME_Idx)) ? Reader.GetString(VARIABLE_NAME_Idx) : "");
                            }
                        }
                    }
                }
                //FUNCTION Decleration Section Preparing result;
                strScalarFuncionCall = string.Format("{0}\r\n{1}\r\nSELECT {2}.{3}({4});",
                                         strVariables.ToString().Length > 0 ? strVariables.ToString() : "",
                                         strDefaultValues.ToString().Length > 0 ? strDefaultValues.ToString() : "",
                                         SchemaName,
                                         ProgrammabilityName,
                                         strMembersCall.ToString().Length > 0 ? strMembersCall.ToString() : "");
            }
            //FUNCTION Decleration Section Catching errors
            catch (Exception ex)
            {
                // The error is shown here and not rethrown, so the caller receives null instead of
                // an exception.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            //FUNCTION Decleration Section Destroying Obects
            finally
            {
                if (strVariables != null) GC.ReRegisterForFinalize(strVariables);
                if (strMembersCall != null) GC.ReRegisterForFinalize(strMembersCall);
                GC.ReRegisterForFinalize(OBJECT_TYPE_Idx);
                GC.ReRegisterForFinalize(OBJECT_NAME_Idx);
                GC.ReRegisterForFinalize(OBJECT_SCHEMA_Idx);
                GC.ReRegisterForFinalize(PARAMETER_NAME_Idx);
                GC.ReRegisterForFinalize(VARIABLE_NAME_Idx);
                GC.ReRegisterForFinalize(DATA_TYPE_Idx);
                GC.ReRegisterForFinalize(PARAMETER_MODE_Idx);
                GC.ReRegisterForFinalize(ORDINAL_POSITION_Idx);
            }
            return strScalarFuncionCall;
            //FUNCTION Decleration Section End 
        }

        private static string GetTableFuncionCall(string SchemaName, string ProgrammabilityName, ref SqlDataReader Reader)
        {
            //FUNCTION Decleration Section Declaring Variables
            string strTableFuncionCall = null;
            System.Text.StringBuilder strVariables = null;
            System.Text.StringBuilder strDefaultValues = null;
            System.Text.StringBuilder strMembersCall = null;
            int OBJECT_TYPE_Idx = 0;
            int OBJECT_NAME_Idx = 1;
            int OBJECT_SCHEMA_Idx = 2;
            int PARAMETER_NAME_Idx = 3;
            int VARIABLE_NAME_Idx = 4;
            int DATA_TYPE_Idx = 5;
            int PARAMETER_MODE_Idx = 6;
            int ORDINAL_POSITION_Idx = 7;

            //FUNCTION Decleration Section Instantiate Varialbes
            try
            {
                strVariables = new System.Text.StringBuilder();
                strDefaultValues = new System.Text.StringBuilder();
                strMembersCall = new System.Text.StringBuilder();
                if (Reader.HasRows)
                {
                    OBJECT_TYPE_Idx = Reader.GetOrdinal("OBJECT_TYPE");
                    OBJECT_NAME_Idx = Reader.GetOrdinal("OBJECT_NAME");
                    OBJECT_SCHEMA_Idx = Reader.GetOrdinal("OBJECT_SCHEMA");
                    PARAMETER_NAME_Idx = Reader.GetOrdinal("PARAMETER_NAME");
                    VARIABLE_NAME_Idx = Reader.GetOrdinal("VARIABLE_NAME");
                    DATA_TYPE_Idx = Reader.GetOrdinal("DATA_TYPE");
                    PARAMETER_MODE_Idx = Reader.GetOrdinal("PARAMETER_MODE");
                    ORDINAL_POSITION_Idx = Reader.GetOrdinal("ORDINAL_POSITION");

                    while (Reader.Read())
                    {
                        if (!string.IsNullOrEmpty(Reader.GetString(PARAMETER_NAME_Idx)))
                        {
                            if (Reader.GetString(PARAMETER_NAME_Idx).Trim().Length > 0)
                            {
                                //Declaring all Parameter 
                                strVariables.AppendFormat("DECLARE {0} AS {1};\r\n",
                                                         !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME_Idx)) ? Reader.GetString(VARIABLE_NAME_Idx) : "",
                                                         !string.IsNullOrEmpty(Reader.GetString(DATA_TYPE_Idx)) ? Reader.GetString(DATA_TYPE_Idx) : "");

                                //Initializing Values to Null
                                strDefaultValues.AppendFormat("SET {0} = NULL;\r\n",
                                                         !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME_Idx)) ? Reader.GetString(VARIABLE_NAME_Idx) : "");

                                //Assigning Members of ExecuteCommand
                                if (strMembersCall.ToString().Length > 0)
                                    strMembersCall.Append(", ");

                                // The argument list is joined with ", " in row order, matching the
                                // positional arguments of a function call.
                                strMembersCall.AppendFormat("{0}", !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME_Idx)) ? Reader.GetString(VARIABLE_NAME_Idx) : "");
                            }
                        }
                    }
                }
                //FUNCTION Decleration Section Preparing result;
                strTableFuncionCall = string.Format("{0}\r\n{1}\r\nSELECT * FROM {2}.{3}({4});",
                                         strVariables.ToString().Length > 0 ? strVariables.ToString() : "",
                                         strDefaultValues.ToString().Length > 0 ? strDefaultValues.ToString() : "",
                                         SchemaName,
                                         ProgrammabilityName,
                                         strMembersCall.ToString().Length > 0 ? strMembersCall.ToString() : "");
            }
            //FUNCTION Decleration Section Catching errors
            catch (Exception ex)
            {
                // As in the scalar builder, a failure shows the message and leaves null as the
                // return value.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            //FUNCTION Decleration Section Destroying Obects
            finally
            {
                if (strVariables != null) GC.ReRegisterForFinalize(strVariables);
                if (strMembersCall != null) GC.ReRegisterForFinalize(strMembersCall);
                GC.ReRegisterForFinalize(OBJECT_TYPE_Idx);
                GC.ReRegisterForFinalize(OBJECT_NAME_Idx);
                GC.ReRegisterForFinalize(OBJECT_SCHEMA_Idx);
                GC.ReRegisterForFinalize(PARAMETER_NAME_Idx);
                GC.ReRegisterForFinalize(VARIABLE_NAME_Idx);
                GC.ReRegisterForFinalize(DATA_TYPE_Idx);
                GC.ReRegisterForFinalize(PARAMETER_MODE_Idx);
                GC.ReRegisterForFinalize(ORDINAL_POSITION_Idx);
            }
            return strTableFuncionCall;
            //FUNCTION Decleration Section End 
        }

        private static string GetProcedureCall(string SchemaName, string ProgrammabilityName, ref SqlDataReader Reader)
        {
            //PROCEDURE Decleration Section Start
            //PROCEDURE Decleration Section Decleraing variables
            string strProcedureCall = null;
            System.Text.StringBuilder strVariables = null;
            System.Text.StringBuilder strDefaultValues = null;
            System.Text.StringBuilder strMembers = null;
            System.Text.StringBuilder strOutputMembers = null;
            int OBJECT_TYPE_Idx = 0;
            int OBJECT_NAME_Idx = 1;
            int OBJECT_SCHEMA_Idx = 2;
            int PARAMETER_NAME_Idx = 3;
            int VARIABLE_NAME_Idx = 4;
            int DATA_TYPE_Idx = 5;
            int PARAMETER_MODE_Idx = 6;
            int ORDINAL_POSITION_Idx = 7;

            //PROCEDURE Decleration Section Instantiate Variables
            try
            {
                strVariables = new System.Text.StringBuilder();
                strDefaultValues = new System.Text.StringBuilder();
                strMembers = new System.Text.StringBuilder();
                strOutputMembers = new System.Text.StringBuilder();
                if (Reader.HasRows)
                {
                    OBJECT_TYPE_Idx = Reader.GetOrdinal("OBJECT_TYPE");
                    OBJECT_NAME_Idx = Reader.GetOrdinal("OBJECT_NAME");
                    OBJECT_SCHEMA_Idx = Reader.GetOrdinal("OBJECT_SCHEMA");
                    PARAMETER_NAME_Idx = Reader.GetOrdinal("PARAMETER_NAME");
                    VARIABLE_NAME_Idx = Reader.GetOrdinal("VARIABLE_NAME");
                    DATA_TYPE_Idx = Reader.GetOrdinal("DATA_TYPE");
                    PARAMETER_MODE_Idx = Reader.GetOrdinal("PARAMETER_MODE");
                    ORDINAL_POSITION_Idx = Reader.GetOrdinal("ORDINAL_POSITION");

                    // Unlike the function builders, this loop does not skip rows with a blank
                    // PARAMETER_NAME: every row adds a DECLARE, a SET and an argument.
                    while (Reader.Read())
                    {
                        //Declaring all Parameter 
                        strVariables.AppendFormat("DECLARE {0} AS {1};\r\n",
                                                 !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME_Idx)) ? Reader.GetString(VARIABLE_NAME_Idx) : "",
                                                 !string.IsNullOrEmpty(Reader.GetString(DATA_TYPE_Idx)) ? Reader.GetString(DATA_TYPE_Idx) : "");

                        //Initializing Values to Null
                        strDefaultValues.AppendFormat("SET {0} = NULL;\r\n",
                                                 !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME_Idx)) ? Reader.GetString(VARIABLE_NAME_Idx) : "");

                        //Assigning Members of ExecuteCommand
                        if (strMembers.ToString().Length > 0)
                            strMembers.Append(", \r\n");

                        // Each argument is named, in the form "parameter = variable". The order
                        // therefore does not affect binding, but it still follows the reader's row
                        // order.
                        strMembers.AppendFormat("\t{0} = {1}",
                                     !string.IsNullOrEmpty(Reader.GetString(PARAMETER_NAME_Idx)) ? Reader.GetString(PARAMETER_NAME_Idx) : "",
                                     !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME_Idx)) ? Reader.GetString(VARIABLE_NAME_Idx) : "");

                        if (!string.IsNullOrEmpty(Reader.GetString(PARAMETER_MODE_Idx)))
                        {
                            // The comparison is exact and case-sensitive. Only "OUT" and "INOUT"
                            // arguments are marked OUTPUT and put into the trailing SELECT.
                            if (Reader.GetString(PARAMETER_MODE_Idx) == "OUT" || Reader.GetString(PARAMETER_MODE_Idx) == "INOUT")
                            {
                                // " OUTPUT" is appended right after the argument that was just
                                // written, before any separator for the next one, so the flag
                                // stays attached to the correct argument.
                                strMembers.Append(" OUTPUT");

                                if (strOutputMembers.ToString().Length > 0)
                                    strOutputMembers.Append(", \r\n");

                                strOutputMembers.AppendFormat("\t{0}",
                                         !string.IsNullOrEmpty(Reader.GetString(VARIABLE_NAME_Idx)) ? Reader.GetString(VARIABLE_NAME_Idx) : "");
                            }
                        }
                    }

                    // The terminating ";" is added only when at least one row was read. With no
                    // parameters the EXECUTE line is left without arguments or a semicolon.
                    strMembers.Append(";\r\n");
                    if (strOutputMembers.ToString().Length > 0)
                        strOutputMembers.Append(";\r\n");
                }

                //PROCEDURE Decleration Section Preparing result
                strProcedureCall = string.Format("{0}\r\n{1}\r\nEXECUTE {2}.{3} \r\n{4}\r\n{5}",
                                         strVariables.ToString().Length > 0 ? strVariables.ToString() : "",
                                         strDefaultValues.ToString().Length > 0 ? strDefaultValues.ToString() : "",
                                         SchemaName,
                                         ProgrammabilityName,
                                         strMembers.ToString().Length > 0 ? strMembers.ToString() : "",
                                         strOutputMembers.ToString().Length > 0 ? "SELECT \r\n" + strOutputMembers.ToString() : "");
            }
            //PROCEDURE Decleration Section Catching errors
            catch (Exception ex)
            {
                // A failure shows the message and returns null, the same as the two function
                // builders.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            //PROCEDURE Decleration Section Destroing Objects
            finally
            {
                if (strVariables != null) GC.ReRegisterForFinalize(strVariables);
                if (strMembers != null) GC.ReRegisterForFinalize(strMembers);
                if (strOutputMembers != null) GC.ReRegisterForFinalize(strOutputMembers);
                GC.ReRegisterForFinalize(OBJECT_TYPE_Idx);
                GC.ReRegisterForFinalize(OBJECT_NAME_Idx);
                GC.ReRegisterForFinalize(OBJECT_SCHEMA_Idx);
                GC.ReRegisterForFinalize(PARAMETER_NAME_Idx);
                GC.ReRegisterForFinalize(VARIABLE_NAME_Idx);
                GC.ReRegisterForFinalize(DATA_TYPE_Idx);
                GC.ReRegisterForFinalize(PARAMETER_MODE_Idx);
                GC.ReRegisterForFinalize(ORDINAL_POSITION_Idx);
            }
            return strProcedureCall;
            //End of PROCEDURE Decleration Section
        }


        /// <summary>
        /// Reformats only the selected T-SQL text and writes the result back over the selection. A
        /// blank selection produces a warning instead of an error and leaves the text unchanged.
        /// </summary>
        private static void onClickFormatSelection(CommandBarButton cntrl, ref bool cancel)
        {
            TextSelection objSelection = null;
            TSqlStandardFormatterOptions objListFormatterOptions = null;
            TSqlStandardFormatter objListFormatter = null;
            SqlFormattingManager manager = null;
            string strSelectedText = null;

            try
            {
                objSelection = (TextSelection)_applicationObject.ActiveDocument.Selection;
                strSelectedText = objSelection.Text;
                // A selection made of whitespace only counts as empty, so no formatting request is
                // sent for it.
                if (strSelectedText.Trim().Length == 0)
                    MessageBox.Show("You must select a text to be formatted.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                {
                    // These four options form the add-in's fixed formatting style and are repeated
                    // in the format-all command. Changing one here without changing the other
                    // would make the two commands format differently.
                    objListFormatterOptions = new TSqlStandardFormatterOptions();
                    objListFormatterOptions.BreakJoinOnSections = true;
                    objListFormatterOptions.SpaceAfterExpandedComma = true;
                    objListFormatterOptions.TrailingCommas = true;
                    objListFormatterOptions.ExpandBooleanExpressions = true;
                    objListFormatter = new TSqlStandardFormatter(objListFormatterOptions);
                    manager = new SqlFormattingManager();
                    manager.Formatter = objListFormatter;
                    // Formatting happens completely before the editor is changed, so an exception
                    // from the formatter leaves the selection as it was.
                    strSelectedText = manager.Format(strSelectedText);

                    // The original text is deleted and the formatted text is inserted at the same
                    // position, which replaces it in place.
                    objSelection.Delete();
                    objSelection.Insert(strSelectedText, 1);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Formats the whole active document with the same options as the selection command, by
        /// first selecting all text and then replacing it.
        /// </summary>
        private static void onClickFormatAll(CommandBarButton cntrl, ref bool cancel)
        {
            TextSelection objSelection = null;
            TSqlStandardFormatterOptions objListFormatterOptions = null;
            TSqlStandardFormatter objListFormatter = null;
            SqlFormattingManager manager = null;
            string strSelectedText = null;

            try
            {
                objSelection = (TextSelection)_applicationObject.ActiveDocument.Selection;
                // The whole document stays selected even when the warning branch below runs.
                objSelection.SelectAll();
                strSelectedText = objSelection.Text;
                // An empty or whitespace-only document gets a warning instead of an error.
                if (strSelectedText.Trim().Length == 0)
                    MessageBox.Show("There no text to be formatted.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                {
                    objListFormatterOptions = new TSqlStandardFormatterOptions();
                    objListFormatterOptions.BreakJoinOnSections = true;
                    objListFormatterOptions.SpaceAfterExpandedComma = true;
                    objListFormatterOptions.TrailingCommas = true;
                    objListFormatterOptions.ExpandBooleanExpressions = true;
                    objListFormatter = new TSqlStandardFormatter(objListFormatterOptions);
                    manager = new SqlFormattingManager();
                    manager.Formatter = objListFormatter;
                    strSelectedText = manager.Format(strSelectedText);

                    // Because everything was selected, deleting and inserting here replaces the
                    // entire document text.
                    objSelection.Delete();
                    objSelection.Insert(strSelectedText, 1);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Opens the table information window for the selected table name. The database is resolved
        /// the same way as for the programmability command, but the form receives a connection
        /// string and the resource query texts instead of an open connection.
        /// </summary>
        private static void onClickTableInformation(CommandBarButton cntrl, ref bool cancel)
        {
            frmTableInformation objfrmTableInformation = null;
            string strConnectionString = null;
            TextSelection objSelection = null;
            string strDatabase = null;
            string strObjectDatabase = null;
            string strSchema = null;
            string strTable = null;
            try
            {
                objSelection = (TextSelection)_applicationObject.ActiveDocument.Selection;
                if (!string.IsNullOrEmpty(objSelection.Text))
                {
                    if (objSelection.Text.Trim().Length > 0)
                    {
                        strTable = objSelection.Text;
                        DataServerFunctions.GetOnlyTheObject(ref strTable);
                        DataServerFunctions.SplitObject(strTable, out strObjectDatabase, out strSchema, out strTable);

                        // A database part in the selection takes priority over the database taken
                        // from the window caption.
                        strDatabase = DataServerFunctions.GetDatabaseNameFromCaption(_applicationObject.ActiveWindow.Caption);
                        if (!string.IsNullOrEmpty(strObjectDatabase))
                        {
                            if (strObjectDatabase.Trim().Length > 0)
                            {
                                strDatabase = strObjectDatabase;
                            }
                        }

                        // Only a connection string is built here; this method never opens a
                        // connection itself.
                        strConnectionString = DataServerFunctions.GetConnectionString((ScriptFactory)ServiceCache.ScriptFactory, strDatabase, true);
                        objfrmTableInformation = new frmTableInformation();
                        // Each resource passed here is a query text that the form runs for one
                        // part of the table's details: columns, primary key, foreign keys, check
                        // constraints, indexes, index columns and triggers.
                        objfrmTableInformation.StartWindow(_package, Resources.MMIcon, strConnectionString,
                                                           strSchema, strTable,
                                                           Resources.MainTableInformation,
                                                           Resources.TableInformationColumns,
                                                           Resources.TableInformationPrimaryKey,
                                                           Resources.TableInformationForeignKeys,
                                                           Resources.TableInformationCheckConstraints,
                                                           Resources.TableInformationIndexes,
                                                           Resources.TableInformationIndexesColumns,
                                                           Resources.TableInformationTriggers);
                    }
                    else
                        throw new Exception("There is no text selected.");
                }
                else
                    throw new Exception("There is no text selected.");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (strDatabase != null)
                    GC.ReRegisterForFinalize(strDatabase);
                if (strObjectDatabase != null)
                    GC.ReRegisterForFinalize(strObjectDatabase);
                if (strSchema != null)
                    GC.ReRegisterForFinalize(strSchema);
                if (strTable != null)
                    GC.ReRegisterForFinalize(strTable);
            }
        }

        /// <summary>
        /// Opens the form that wraps code in a region. Unlike the server commands, it does not
        /// require a non-empty selection.
        /// </summary>
        private static void onClickEncasulateInRegion(CommandBarButton cntrl, ref bool cancel)
        {
            frmEcapsulateCodeInRegion objfrmEncasulateCodeInRegion = null;
            TextSelection objSelection = null;
            try
            {
                objSelection = (TextSelection)_applicationObject.ActiveDocument.Selection;
                objfrmEncasulateCodeInRegion = new frmEcapsulateCodeInRegion();
                // The live selection is passed by reference, so the form works directly on the
                // editor text.
                objfrmEncasulateCodeInRegion.StartWindow(ref objSelection, _package, Resources.MMIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Inserts the shared default header text at the current selection in the active document.
        /// </summary>
        private static void onClickInsertHeader(CommandBarButton cntrl, ref bool cancel)
        {
            TextSelection objSelection = null;
            try
            {
                objSelection = (TextSelection)_applicationObject.ActiveDocument.Selection;
                // The header comes from the shared static DEFAULT_HEADER in the support constants,
                // the same object the CRUD generator receives.
                objSelection.Insert(Support.Constants.DEFAULT_HEADER.CompleteHeader, 1);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the CRUD generation window for the selected table. Files the window reports as
        /// generated are opened in the editor through OnCRUDGenerated.
        /// </summary>
        private static void onClickGenerateCRUD(CommandBarButton cntrl, ref bool cancel)
        {
            frmCRUDCreation objCRUDWindow = null;
            string strConnectionString = null;
            TextSelection objSelection = null;
            string strDatabase = null;
            string strObjectDatabase = null;
            string strSchema = null;
            string strTable = null;
            try
            {
                objSelection = (TextSelection)_applicationObject.ActiveDocument.Selection;
                if (!string.IsNullOrEmpty(objSelection.Text))
                {
                    if (objSelection.Text.Trim().Length > 0)
                    {
                        strTable = objSelection.Text;
                        DataServerFunctions.GetOnlyTheObject(ref strTable);
                        DataServerFunctions.SplitObject(strTable, out strObjectDatabase, out strSchema, out strTable);

                        strDatabase = DataServerFunctions.GetDatabaseNameFromCaption(_applicationObject.ActiveWindow.Caption);
                        if (!string.IsNullOrEmpty(strObjectDatabase))
                        {
                            if (strObjectDatabase.Trim().Length > 0)
                            {
                                strDatabase = strObjectDatabase;
                            }
                        }

                        strConnectionString = DataServerFunctions.GetConnectionString((ScriptFactory)ServiceCache.ScriptFactory, strDatabase, true);
                        // The shared CRUD conditions and the default header are passed by
                        // reference, so the window works on the same static state that other
                        // commands use.
                        objCRUDWindow = new frmCRUDCreation(ref _crudConditions, ref Support.Constants.DEFAULT_HEADER,
                                                            strConnectionString,
                                                            strSchema,
                                                            strTable,
                                                            Resources.CRUDColumns,
                                                            Resources.Schemas,
                                                            Resources.Types);

                        // The handler is attached before StartWindow so that a FileGenerated event
                        // raised while the window is open reaches OnCRUDGenerated.
                        objCRUDWindow.FileGenerated += new frmCRUDCreation.FileGeneratedEvent(OnCRUDGenerated);

                        objCRUDWindow.StartWindow(_package, Resources.MMIcon);
                    }
                    else
                        throw new Exception("There is no text selected.");
                }
                else
                    throw new Exception("There is no text selected.");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (strDatabase != null)
                    GC.ReRegisterForFinalize(strDatabase);
                if (strObjectDatabase != null)
                    GC.ReRegisterForFinalize(strObjectDatabase);
                if (strSchema != null)
                    GC.ReRegisterForFinalize(strSchema);
                if (strTable != null)
                    GC.ReRegisterForFinalize(strTable);
            }

        }

        /// <summary>
        /// Opens each generated file in its primary editor view. The loop sits inside the try
        /// block, so the first file that fails to open stops the remaining files and shows a single
        /// error.
        /// </summary>
        private static void OnCRUDGenerated(string[] FileList)
        {
            try
            {
                foreach (string strFilePath in FileList)
                {
                    _applicationObject.ItemOperations.OpenFile(strFilePath, EnvDTE.Constants.vsViewKindPrimary);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the copy-data window. Unlike the other table commands, a selection is optional:
        /// with no usable text, schema and table stay null, and the database comes only from the
        /// window caption.
        /// </summary>
        private static void onClickCopyPasteCopy(CommandBarButton cntrl, ref bool cancel)
        {
            frmCopyData objCopyWindow = null;
            string strConnectionString = null;
            TextSelection objSelection = null;
            string strDatabase = null;
            string strObjectDatabase = null;
            string strSchema = null;
            string strTable = null;
            try
            {
                objSelection = (TextSelection)_applicationObject.ActiveDocument.Selection;
                // Only a non-blank selection is parsed, and no error is raised when it is empty.
                if (!string.IsNullOrEmpty(objSelection.Text))
                    if (objSelection.Text.Trim().Length > 0)
                    {
                        strTable = objSelection.Text;
                        DataServerFunctions.GetOnlyTheObject(ref strTable);
                        DataServerFunctions.SplitObject(strTable, out strObjectDatabase, out strSchema, out strTable);
                    }

                // When no database part was selected, the caption's database is used. This is
                // always the case when the selection was empty.
                strDatabase = DataServerFunctions.GetDatabaseNameFromCaption(_applicationObject.ActiveWindow.Caption);
                if (!string.IsNullOrEmpty(strObjectDatabase))
                {
                    if (strObjectDatabase.Trim().Length > 0)
                    {
                        strDatabase = strObjectDatabase;
                    }
                }

                // The connection string, database name, optional schema and table, and all
                // copy-related resource queries are handed to the form, which does the actual
                // work.
                strConnectionString = DataServerFunctions.GetConnectionString((ScriptFactory)ServiceCache.ScriptFactory, strDatabase, true);
                objCopyWindow = new frmCopyData(Resources.MMIcon,
                                                strConnectionString,
                                                strDatabase,
                                                strSchema,
                                                strTable,
                                                Resources.Schemas,
                                                Resources.Types,
                                                Resources.CopyAssemblies,
                                                Resources.CopyDataTypeAssembly,
                                                Resources.CopyTables,
                                                Resources.CopyIndexes,
                                                Resources.CopyForeignKeys,
                                                Resources.CopyTablesColumns,
                                                Resources.CopyIndexesColumns,
                                                Resources.CopyForeignKeysColumns,
                                                Resources.CopyPrimaryKey,
                                                Resources.CopyTableFunctionDependencies,
                                                Resources.CopyCheckConstraints);

                // The window is started with the package and icon; any error raised while it
                // starts is reported by the catch below.
                objCopyWindow.StartWindow(_package, Resources.MMIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (strDatabase != null)
                    GC.ReRegisterForFinalize(strDatabase);
                if (strObjectDatabase != null)
                    GC.ReRegisterForFinalize(strObjectDatabase);
                if (strSchema != null)
                    GC.ReRegisterForFinalize(strSchema);
                if (strTable != null)
                    GC.ReRegisterForFinalize(strTable);
            }
        }
    }
}
