/*
 * A Windows Forms window that installs or updates a desktop order database under C:\Welvivex2023
 * as soon as it loads, using files staged in its Update\Update folder. runUpdate runs the steps in
 * a fixed order. It detects an existing front end, reads client settings from Company.mdb, and
 * copies front-end and shared database files to the local and possibly a mapped drive. It then
 * refreshes shortcut and add-on files, empties the staging folder and prunes old backups. Every
 * step reports through logText into the disabled text box, whose text savelog writes to disk and
 * sendlog mails. Fields carry state between steps: builderFound and clientid steer the drive
 * choice, and showAlert raises a dialog at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Data.OleDb;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Diagnostics;

#pragma warning disable CS1570

namespace LanleFen
{
    public partial class Welvivex2023Install : System.Windows.Forms.Form
    {
        /// <summary>
        /// Set only by updateWelvivex2023mdbs when a template database is missing or fails to copy.
        /// When set, runUpdate shows the Alert dialog as its very last step.
        /// </summary>
        private bool showAlert = false;
        private bool CVcheck = true;
        /// <summary>
        /// Set to true by either front-end check when an Internal.txt file is present. Nothing in
        /// this class sets it back to false.
        /// </summary>
        private bool internalFound;
        /// <summary>
        /// When true, copyorderDB picks drive P before it tests any client id, so
        /// check2023installed has to run before copyorderDB.
        /// </summary>
        private bool builderFound;

        /// <summary>
        /// Stays "0" unless checkclientid reads a row from Company.mdb. In copyorderDB, both "0"
        /// and an empty value mean no mapped drive is used.
        /// </summary>
        private string clientid = "0";
        /// <summary>
        /// Used as the subject suffix of the mailed log, so a failed settings read sends the log
        /// under "Unknown".
        /// </summary>
        private string clientname = "Unknown";
        /// <summary>
        /// checkclientid appends to this field and never clears it, so a second call would add the
        /// row's values again after the first set.
        /// </summary>
        private string clientinfo = "";

        /// <summary>
        /// copyCVfiles checks that this parent folder exists before it checks cv21pathCopyTo, and
        /// copies nothing unless both folders exist.
        /// </summary>
        private string cvpath = @"C:\Planit\";
        private string cv21pathCopyTo = @"C:\Planit\CV 2021\Database\";

        /// <summary>
        /// Target folder for savelog's log.txt and for qSupport. Neither method creates the folder,
        /// so both do nothing when it is absent.
        /// </summary>
        private string supportPath = @"C:\Welvivex2023\Support\";
        private string supportPathDebug = @"C:\Welvivex2023Debug\Support\";

        private string orderDBFolderName = "Welvivex2023";

        private string orderDB2023Path = @"C:\Welvivex2023\";
        private string orderDB2023DatabasePath = @"C:\Welvivex2023\Database\";
        private string orderDB2023GUIPath = @"C:\Welvivex2023\GUI\";

        /// <summary>
        /// cleanup empties this whole folder, and it contains orderupdatePath and
        /// orderupdateDBPath. Every step that reads staged files must therefore run before cleanup.
        /// </summary>
        private string orderupdatePathMain = @"C:\Welvivex2023\Update\";
        private string orderupdatePath = @"C:\Welvivex2023\Update\Update\";
        /// <summary>
        /// Laid out like the installed tree: files under its GUI\ and Database\ (including
        /// DatabaseW\) subfolders are copied to the matching places under orderDB2023Path.
        /// </summary>
        private string orderupdateDBPath = @"C:\Welvivex2023\Update\Update\OrderDB\";

        /// <summary>
        /// qSupport reads from this folder instead of orderupdatePath only while a debugger is
        /// attached.
        /// </summary>
        private string orderupdatePathDebug = @"C:\Welvivex2023InstallFiles\Update\Update\";

        private string orderDB2017GUIPath = @"C:\Welvivex2017\GUI\";
        /// <summary>
        /// copy2017mdbto2023 reads from this folder. checkclientid builds the same 2017 location
        /// itself from a drive letter instead of using this field.
        /// </summary>
        private string orderDB2017DatabasePath = @"C:\Welvivex2017\Database\";

        

        //backup files
        private bool backup = true;

        /// <summary>
        /// Root folder for timestamped backup folders. cleanupBackups deletes its subfolders once
        /// they are more than a month old.
        /// </summary>
        private string backupPath2023 = @"C:\Welvivex2023\Backup";
        private string[] filesToBackup2023 =
        {
                @"C:\Welvivex2023\GUI\Welvivex2023.mde",
                @"C:\Welvivex2023\Database\JobInfo.mdb",
                @"C:\Welvivex2023\Database\DatabaseW\Pricing.mde",
                @"C:\Welvivex2023\Database\DatabaseW\ColourFinishStyles.mde"
        };

        /// <summary>
        /// Holds the same string as backupPath2023, so backupFiles puts file backups and folder
        /// backups into one shared timestamped folder.
        /// </summary>
        private string backupPath22023 = @"C:\Welvivex2023\Backup";
        /// <summary>
        /// With this array empty as declared, the folder section of backupFiles skips straight past
        /// its loop.
        /// </summary>
        private string[] pathsToBackup2023 = { };

        private string ScopelibraryPath = @"C:\Program Files (x86)\Scope Library\";
        private string ScopelibraryEXEPath = @"C:\Program Files (x86)\Scope Library\ScopeLibrary.exe";

        /// <summary>
        /// InitializeComponent also subscribes Welvivex2023Setup_Load to Load, so creating and
        /// showing this form is what starts the whole install run.
        /// </summary>
        public Welvivex2023Install()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Load fires before the form is first shown, so runUpdate and all its message boxes run on
        /// the UI thread before the window appears. If an exception escapes runUpdate, it is only
        /// written to the text box, and savelog and sendlog are skipped.
        /// </summary>
        private void Welvivex2023Setup_Load(object sender, EventArgs e)
        {
            try
            {
                runUpdate();
            }
            catch (Exception ex)
            {
                logText(ex.ToString());
            }
        }

        /// <summary>
        /// CallerMemberName makes the compiler pass the name of the calling member. Called inside
        /// copyCVfiles, for example, this returns "copyCVfiles". An explicit argument replaces that
        /// name.
        /// </summary>
        public string GetCaller([CallerMemberName] string memberName = "")
        {
            return memberName;
        }

        private void runUpdate()
        {
            // The message contains "Start", so logText puts a blank line before it and appends a
            // timestamp.
            logText("Install Started v2023.10.1 - Start");
            logText(GetCaller() + " - Start");

            // The name is matched without ".exe". The message box is only a notice: after OK the
            // run carries on whether or not the process is still open.
            if (processOpen("Solid"))
            {
                MessageBox.Show("Please ensure OrderDB and Cabinet Vision are both closed before continuing.", "Alert",  MessageBoxButtons.OK);
            }
            else
            {
                // Under a debugger this box pauses the run until OK is clicked.
                if (Debugger.IsAttached)
                {
                    MessageBox.Show("Install will start once you click ok!", "Alert", MessageBoxButtons.OK);
                }
            }


            // Only machines with a 2023 front-end file get the database and shortcut steps. The
            // steps after this block run on every machine.
            if (check2023installed())
            {
      

                // If either JobInfo.mdb or Company.mdb is present, the install is treated as
                // existing and takes the update path, which overwrites the front end and shared
                // files.
                if (checkWelvivex2023AlreadyInstalled())
                {
                    logText("------------------------ Running Update");
                    // Must run before copyorderDB, because the clientid it reads decides which
                    // mapped drive letter is used.
                    checkclientid("C");
                    // On this path, Company.mdb is only migrated when the 2023 copy is missing. An
                    // existing 2023 file is left as it is.
                    copy2017mdbto2023();
                    copyorderDB();
                }
                else
                {
                    logText("------------------------ Running Install");
                    // copy2017mdbto2023 comes before updateWelvivex2023mdbs so that a migrated
                    // 2017 Company.mdb is already in place. The template copy then skips it
                    // instead of laying down a blank one.
                    checkclientid("C");
                    copy2017mdbto2023();
                    updateWelvivex2023mdbs();


                }
                // Runs on both the install and the update path, and only after the GUI folder may
                // have been created by the copy steps.
                copyshortcut();
                checkupdate();

            }
            // Both of these steps copy only into targets that already exist, so on machines
            // without those folders they only write log lines.
            copyWelvivexMO();
            copyCVfiles();
            // Must follow every step that reads from the staging folder, because it deletes that
            // folder's contents.
            cleanup();
            cleanupBackups();
            logText(GetCaller() + " - End");
            // The log file is written before mailing, so an error raised by sendlog reaches the
            // text box but not log.txt.
            savelog();
            sendlog();

            // showAlert is only raised by a failed template copy in updateWelvivex2023mdbs, so the
            // install path is the one that can end with this dialog.
            if (showAlert)
            {
                var f = new Alert();
                f.ShowDialog();
            }
        }

        /// <summary>
        /// Decides between the update path and the install path. For example, if Company.mdb was
        /// migrated on an earlier run but JobInfo.mdb is missing, this still returns true.
        /// </summary>
        private Boolean checkWelvivex2023AlreadyInstalled()
        {
            string mdbJob;
            string mdbCompany;

            bool status = false;
            

            mdbJob = orderDB2023DatabasePath + "JobInfo.mdb";
            mdbCompany = orderDB2023DatabasePath + "Company.mdb";

            
            if (File.Exists(mdbJob) || File.Exists(mdbCompany))
            {
                status = true;
            }

            return status;
        }

        /// <summary>
        /// Copies the 2017 Company.mdb into the 2023 Database folder only when the 2023 file is
        /// absent, so existing 2023 settings are never replaced. If the Database folder does not
        /// exist, File.Copy throws, and the exception is caught and logged.
        /// </summary>
        private void copy2017mdbto2023()
        {
            logText(GetCaller() + " - Start");
            try
            {
                var oldFile = orderDB2017DatabasePath + "Company.mdb";
                var newFile = orderDB2023DatabasePath + "Company.mdb";

                if (File.Exists(newFile))
                {
                    logText("------ Welvivex 2023 Company.mdb exists - skipping");
                }
                else {
                    if (File.Exists(oldFile))
                    {
                        logText("------ Welvivex 2017 Company.mdb found " + oldFile);
                        File.Copy(oldFile, newFile, true);
                        logText("------ Welvivex 2017 Company.mdb copied to Welvivex2023");
                    }
                    else
                    {
                        logText("------ Welvivex 2017 Company.mdb not found");
                    }

                }
                
                                

            }

            catch (Exception ex)
            {

                logText("------ Error: Failed to check/copy Welvivex 2017 Company.mdb " + ex.ToString());
            }
            logText(GetCaller() + " - End");
        }
        /// <summary>
        /// Copies each listed file into a new folder named by timestamp, then copies each listed
        /// folder there through DirectoryCopy. The whole method does nothing when backup is false.
        /// </summary>
        private void backupFiles()
        {
            logText(GetCaller() + " - Start");

            if (backup)
            {
                FileInfo fileinfo;
                string backupPath;
                string backuploc;

                // FFF drops trailing zeros, so the name is 14 to 17 digits long. For example, .120
                // seconds gives "12" and .000 gives nothing. Every such name starts with seven
                // digits, which is the test cleanupBackups applies before deleting.
                string dt = DateTime.Now.ToString("ddMMyyyyHHmmssFFF");

                try
                {
                    if (filesToBackup2023.Length > 0)
                    {
                        backupPath = backupPath2023 + @"\" + dt + @"\";

                        if (!Directory.Exists(backupPath))
                        {
                            Directory.CreateDirectory(backupPath);
                        }

                        logText("------ Backup to: " + backupPath);

                        foreach (var file in filesToBackup2023)
                        {


                            // The folder exists once CreateDirectory has succeeded, so the else
                            // branch is reached only if the folder vanishes while the loop is
                            // running.
                            if (Directory.Exists(backupPath))
                            {

                                if (File.Exists(file))
                                {
                                    fileinfo = new FileInfo(file);
                                    // The extension is swapped for ".welvivex", so JobInfo.mdb is
                                    // stored as JobInfo.welvivex.
                                    backuploc = backupPath + fileinfo.Name.Replace(fileinfo.Extension, ".welvivex");
                                    // The overwrite flag only matters if two listed files share a
                                    // name, because the timestamped folder starts out empty.
                                    System.IO.File.Copy(fileinfo.FullName, backuploc, true);

                                    logText("------ Backup File: " + fileinfo.Name);
                                }
                            }
                            else
                            {
                                logText("------ Error: Failed to create backup directory " + backupPath2023);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Returning here also skips the folder backups and the closing "End" log line.
                    logText("------ Error: Failed to backup files " + ex.ToString());
                    return;
                }

                try
                {
                    if (pathsToBackup2023.Length > 0)
                    {
                        backupPath = backupPath22023 + @"\" + dt + @"\";

                        if (!Directory.Exists(backupPath))
                        {
                            Directory.CreateDirectory(backupPath);
                        }
                       
                        foreach (var path in pathsToBackup2023)
                        {
                            if (Directory.Exists(backupPath))
                            {
                                // Each folder is copied into the stamp folder under its own name.
                                // For example, C:\Welvivex2023\GUI would go to Backup\<stamp>\GUI.
                                if (DirectoryCopy(path,backupPath + new DirectoryInfo(path).Name, true))
                                    logText("------ Backup Path Success: " + path);
                                else
                                    logText("------ Backup Path Failed: " + path);
                            }
                            else
                            {
                                logText("------ Error: Failed to create backup directory " + backupPath2023);
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    logText("------ Error: Failed to backup directories " + ex.ToString());
                    return;
                }

            }
            logText(GetCaller() + " - End");
        }

        /// <summary>
        /// Returns true when at least one running process has exactly this name, with no extension,
        /// as GetProcessesByName matches it.
        /// </summary>
        private bool processOpen(string processName)
        {
            int count = 0;
            foreach (Process clsProcess in Process.GetProcessesByName(processName))
            {
                count++;
            }
            if(count>0)
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }

        /// <summary>
        /// Reads client id, name and all columns of the first row of tblCompanyInfoTable into the
        /// client fields. It tries the 2023 Company.mdb first and falls back to the 2017 one. On
        /// any failure it logs the error and returns, leaving the defaults "0" and "Unknown".
        /// </summary>
        private void checkclientid(string driveletter)
        {
            var dataSet = new DataSet();
            OleDbConnection dbConnection = null;
            string mdb;

            
            logText(GetCaller() + " - Start");
            try
            {
                logText("------ Checking for settings in Company.mdb in Welvivex 2023.");
                // Only the drive letter varies. runUpdate passes "C", which gives
                // C:\Welvivex2023\Database\Company.mdb.
                mdb = driveletter + ":\\Welvivex2023\\Database\\Company.mdb";
                
                if (!File.Exists(mdb))
                {
                    logText("------ Welvivex2023 Company.mdb not found.");
                    logText("------ Checking for settings in Company.mdb in Welvivex 2017.");
                    mdb = driveletter + ":\\Welvivex2017\\Database\\Company.mdb";
                }

                if (!File.Exists(mdb))
                {
                    logText("------ Company.mdb not found.");
                    return;
                }


                // The Jet 4.0 OLE DB provider is available only to 32-bit processes, so a 64-bit
                // process fails here and returns through the connection catch below.
                var conn = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + mdb + "; Persist Security Info=False";
                var sql = "SELECT * FROM tblCompanyInfoTable";

                try
                {
                    dbConnection = new OleDbConnection();

                    dbConnection.ConnectionString = conn;
                    dbConnection.Open();
                }
                catch (Exception)
                {
                    logText("------ Error: Failed to create a database connection.");
                    return;
                }

                try
                {
                    var command = new OleDbCommand(sql, dbConnection);
                    var dataAdapter = new OleDbDataAdapter(command);
                    // The adapter runs the SELECT on the already open connection and stores the
                    // result as table "tblCompanyInfoTable" in dataSet. The lookups below depend
                    // on that table name.
                    dataAdapter.Fill(dataSet, "tblCompanyInfoTable");
                }
                catch (Exception)
                {
                    logText("------ Error: Failed to retrieve the required data from the DataBase.");
                    return;
                }
                finally
                {
                    // Closes the connection whether or not Fill succeeded. The earlier return
                    // paths never opened a connection, so they need no close.
                    dbConnection.Close();
                }



                try
                {
                    // Only the first row is used. An empty table or a missing column throws, and
                    // the catch logs it. clientid may already have been set before clientname
                    // fails.
                    clientid = dataSet.Tables["tblCompanyInfoTable"].Rows[0]["Clientid"].ToString();
                    clientname = dataSet.Tables["tblCompanyInfoTable"].Rows[0]["Name"].ToString();

                    // Every column value is followed by a comma. For example, a row with values 7
                    // and Shop gives "7,Shop,".
                    foreach (var value in dataSet.Tables["tblCompanyInfoTable"].Rows[0].ItemArray)
                    {
                        clientinfo += value + ",";
                    }

                    logText("------ Company - " + clientinfo);
                }
                catch (Exception ex)
                {
                    logText("------ Error: Failed to get client id. " + ex.ToString());
                    return;
                }
            }
            catch (Exception ex)
            {
                logText("------ Error: Failed to get client id. " + ex.ToString());
                return;
            }
            logText(GetCaller() + " - End");

        }
        /// <summary>
        /// Any of the four front-end files counts as installed. builderFound is set only by
        /// Welvivex2023Builder.mde, not OrderDBBuilder.mde. internalFound depends only on
        /// Internal.txt. Both flags are only ever set true, never reset.
        /// </summary>
        private Boolean check2023installed()
        {
            logText(GetCaller() + " - Start");

            bool status = false;

            // Of the first pair, only one match is logged, because the else-if stops at
            // Welvivex2023.mde. The builder pair below is checked separately.
            string orderGUI = orderDB2023GUIPath + "Welvivex2023.mde";
            string orderGUIBuilder = orderDB2023GUIPath + "Welvivex2023Builder.mde";
            string orderDBGUI = orderDB2023GUIPath + "OrderDB.mde";
            string orderDBGUIBuilder = orderDB2023GUIPath + "OrderDBBuilder.mde";

            try
            {

                if (File.Exists(orderGUI))
                {
                    status = true;
                    logText("------ Welvivex 2023 Frontend File found");
                }
                else if (File.Exists(orderDBGUI))
                {
                    status = true;
                    logText("------ Welvivex OrderDB 2023 Frontend File found");
                }

                

                if (File.Exists(orderGUIBuilder))
                {
                    status = true;
                    builderFound = true;
                    logText("------ Welvivex 2023 Builder Frontend File found");
                }
                else if (File.Exists(orderDBGUIBuilder))
                {
                    status = true;
                    logText("------ Welvivex OrderDB Builder 2023 Frontend File found");
                }



                // The variable is reused for the marker file, which does not affect status.
                orderGUI = orderDB2023GUIPath + "Internal.txt";

                if (File.Exists(orderGUI))
                {
                    internalFound = true;
                    logText("------ Internal File found");
                }

                if (!status)
                {
                    logText("------ Welvivex 2023 Frontend not found");
                }
            }
            catch (Exception ex)
            {

                logText("------ Could not check if Welvivex 2023 Frontend exists " + ex.ToString());
            }
            logText(GetCaller() + " - End");
            return status;
        }

        /// <summary>
        /// Does the same checks as check2023installed on the 2017 GUI folder. It sets the same
        /// builderFound and internalFound fields, so a 2017 builder or marker file would also steer
        /// copyorderDB.
        /// </summary>
        private Boolean check2017installed()
        {
            logText(GetCaller() + " - Start");

            bool status = false;

            string orderGUI = orderDB2017GUIPath + "Welvivex2017.mde";
            string orderGUIBuilder = orderDB2017GUIPath + "Welvivex2017Builder.mde";
            string orderDBGUI = orderDB2017GUIPath + "OrderDB.mde";
            string orderDBGUIBuilder = orderDB2017GUIPath + "OrderDBBuilder.mde";

            try
            {

                if (File.Exists(orderGUI))
                {
                    status = true;
                    logText("------ Welvivex 2017 Frontend File found");
                }
                else if (File.Exists(orderDBGUI))
                {
                    status = true;
                    logText("------ Welvivex OrderDB 2017 Frontend File found");
                }



                if (File.Exists(orderGUIBuilder))
                {
                    status = true;
                    builderFound = true;
                    logText("------ Welvivex 2017 Builder Frontend File found");
                }
                else if (File.Exists(orderDBGUIBuilder))
                {
                    status = true;
                    logText("------ Welvivex OrderDB Builder 2017 Frontend File found");
                }



                orderGUI = orderDB2017GUIPath + "Internal.txt";

                if (File.Exists(orderGUI))
                {
                    internalFound = true;
                    logText("------ Internal File found");
                }

                if (!status)
                {
                    logText("------ Welvivex 2017 Frontend not found");
                }
            }
            catch (Exception ex)
            {

                logText("------ Could not check if Welvivex 2017 Frontend exists " + ex.ToString());
            }
            logText(GetCaller() + " - End");
            return status;
        }

        /// <summary>
        /// Overwrites Pricing.mde and ColourFinishStyles.mde in the local DatabaseW folder with the
        /// staged copies. Each file has its own try, so a failure on one still lets the other be
        /// copied. Nothing happens when the Database folder is missing.
        /// </summary>
        private void copyorderDBfiles()
        {
            logText(GetCaller() + " - Start");

            string src; string dest;
            try
            {
                logText("------ Checking for local OrderDB");
                if (Directory.Exists(orderDB2023DatabasePath))
                {
                    logText("------ OrderDB folder found");


                    src = orderupdateDBPath + @"Database\DatabaseW\Pricing.mde";
                    dest = orderDB2023Path + @"Database\DatabaseW\Pricing.mde";

                    if (File.Exists(src))
                    {
                        // If the local DatabaseW folder is missing, Copy throws, and the catch
                        // below logs the failure for this file only.
                        File.Copy(src, dest, true);
                        logText("------ File copied Pricing.mde (" + src + " -> " + dest + ")");
                    }
                    else
                        logText("------ Could not find Pricing.mde");

                }
            }
            catch (Exception ex)
            {
                logText("------ Copying Pricing.mde failed " + ex.ToString());
            }

            try
            {
                logText("------ Checking for local OrderDB");
                if (Directory.Exists(orderDB2023DatabasePath))
                {
                    logText("------ OrderDB folder found");

                    src = orderupdateDBPath + @"Database\DatabaseW\ColourFinishStyles.mde";
                    dest = orderDB2023Path + @"Database\DatabaseW\ColourFinishStyles.mde";

                    if (File.Exists(src))
                    {
                        File.Copy(src, dest, true);
                        logText("------ File copied ColourFinishStyles.mde (" + src + " -> " + dest + ")");
                    }
                    else
                        logText("------ Could not find ColourFinishStyles.mde File");

                }
            }
            catch (Exception ex)
            {
                logText("------ Copying ColourFinishStyles.mde failed " + ex.ToString());
            }

            logText(GetCaller() + " - End");

        }
        /// <summary>
        /// Lays down blank template JobInfo.mdb and Company.mdb only where they are absent, so
        /// existing job and company data is never overwritten. A missing template or a failed copy
        /// sets showAlert. A missing Database folder skips both files without any alert.
        /// </summary>
        private void updateWelvivex2023mdbs()
        {
            logText(GetCaller() + " - Start");

            string src; string dest;

            try
            {
                logText("------ Checking for local OrderDB");
                if (Directory.Exists(orderDB2023DatabasePath))
                {
                    logText("------ OrderDB 2023 folder found");

                    src = orderupdateDBPath + @"Database\JobInfo.mdb";
                    dest = orderDB2023Path + @"Database\JobInfo.mdb";


                    // Skipping an existing file here is what keeps user data intact. The overwrite
                    // flag on the Copy below only applies once the target has been checked as
                    // absent.
                    if (File.Exists(dest))
                    {
                        logText("------ File JobInfo.mdb already exists - skipping");
                    }
                    else {
                        if (File.Exists(src))
                        {
                            File.Copy(src, dest, true);
                            logText("------ File copied JobInfo.mdb (" + src + " -> " + dest +")");
                        }
                        else
                        {
                            logText("------ Could not find JobInfo.mdb " + src);
                            showAlert = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logText("------ Copying jobifno failed " + ex.ToString());
                showAlert = true;
            }

            try
            {
                logText("------ Checking for local OrderDB");
                if (Directory.Exists(orderDB2023DatabasePath))
                {
                    logText("------ OrderDB 2023 folder found");

                    src = orderupdateDBPath + @"Database\Company.mdb";
                    dest = orderDB2023Path + @"Database\Company.mdb";


                    if (File.Exists(dest))
                    {
                        logText("------ File Company.mdb already exists - skipping");
                    }
                    else
                    {
                        if (File.Exists(src))
                        {
                            File.Copy(src, dest, true);
                            logText("------ File copied Company.mdb (" + src + " -> " + dest + ")");
                        }
                        else
                        {
                            logText("------ Could not find Company.mdb " + src);
                            showAlert = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logText("------ Copying company failed " + ex.ToString());
                showAlert = true;
            }
            logText(GetCaller() + " - End");
        }

        /// <summary>
        /// Overwrites the local GUI front end with the staged Welvivex2023.mde. It returns true
        /// only when the destination exists after the copy. The GUI folder must already exist. The
        /// drive letter is used only for a log check.
        /// </summary>
        private bool copyorderDBGUI(string driveletter)
        {
            logText(GetCaller() + " - Start");

            bool status = false;

            try
            {
                logText("------ Attempting to copy OrderDB GUI to (Drive: " + driveletter + ") ");
                if (Directory.Exists(orderDB2023GUIPath))
                {
                    logText("------ " + orderDB2023GUIPath + " folder found");

                    if (driveletter != "")
                    {
                        logText("------ Checking Mapped Drive (" + driveletter + ")");

                        // This check only writes a log line. The copy below goes ahead whether the
                        // mapped-drive JobInfo.mdb is found or not.
                        if (System.IO.File.Exists(driveletter + ":\\Welvivex2023\\Database\\JobInfo.mdb"))
                            logText("------ Directory " + driveletter + ":\\OrderDB found.");
                        else
                        {
                            logText("------ Directory " + driveletter + ":\\OrderDB could not be found.");
                        }
                    }

                    string src = orderupdateDBPath + @"GUI\Welvivex2023.mde";
                    string dest = orderDB2023Path + @"GUI\Welvivex2023.mde";

                    logText("------ Attepmting to copy file from (" + src + ") to (" + dest +")");

                    if (System.IO.File.Exists(src))
                    {
                        System.IO.File.Copy(src, dest, true);

                        if (System.IO.File.Exists(dest))
                        {
                            logText("------ File Copied");
                            status = true;
                        }
                    }
                    else
                        logText("------ Could not find OrderDB File");


                }
            }
            catch (Exception ex)
            {
                logText("------ Copying OrderDB failed " + ex.ToString());
            }
            logText(GetCaller() + " - End");
            return status;

        }

        /// <summary>
        /// Overwrites ColourFinishStyles.mde and Pricing.mde in DatabaseW on the mapped drive with
        /// the staged copies. An empty letter skips everything, and a missing mapped folder skips
        /// the matching file.
        /// </summary>
        private bool copyorderDBFilestoMapDrive(string driveletter)
        {
            logText(GetCaller() + " - Start");

            var status = false;
            try
            {
                if (driveletter == "")
                {
                    logText("------ Skipping mapped drive");
                }
                else
                {
                    logText("------ Checking for mapped folder");

                    string src; string dest;


                    // For letter "O" this gives O:\Welvivex2023\Database\DatabaseW\. The same path
                    // is built again for the second file.
                    var path = driveletter + @":\Welvivex2023\Database\DatabaseW\";
                    if (!Directory.Exists(path))
                    {
                    logText("------ " + path + " could not be found.");
                    }
                    else {
                        logText("------ Mapped folder found");

                        src = orderupdateDBPath + @"Database\DatabaseW\ColourFinishStyles.mde";
                        dest = path + @"ColourFinishStyles.mde";

                        if (File.Exists(src))
                        {
                            File.Copy(src, dest, true);
                            logText("------ File copied ColourFinishStyles.mde (" + src + " -> " + dest + ")");
                        }
                        else
                            logText("------ Could not find ColourFinishStyles.mde in update");

                    }

                    path = driveletter + @":\Welvivex2023\Database\DatabaseW\";
                    if (!Directory.Exists(path))
                    {
                        logText("------ " + path + " could not be found.");
                    }
                    else {
                        logText("------ Mapped folder found");

                        src = orderupdateDBPath + @"Database\DatabaseW\Pricing.mde";
                        dest = path + @"Pricing.mde";

                        if (File.Exists(src))
                        {
                            File.Copy(src, dest, true);
                            logText("------ File copied Pricing.mde (" + src + " -> " + dest + ")");
                        }
                        else
                            logText("------ Could not find Pricing.mde in update");

                    }
                }
                
            }
            catch (Exception ex)
            {
                logText("------ Copying files to map drive failed " + ex.ToString());
            }

            logText(GetCaller() + " - End");
            return status;

        }

        /// <summary>
        /// Chooses a mapped drive letter, then refreshes the local front end, the local shared
        /// files and the mapped-drive shared files, in that order. It relies on builderFound and
        /// clientid having been set earlier in runUpdate.
        /// </summary>
        private void copyorderDB()
        {
            var machineName = System.Environment.MachineName;
            logText(GetCaller() + " - Start");
           
            string driveletter = "";
            try
            {
                // Order matters here: a builder install gets P even when its client id would give
                // O or nothing.
                if (builderFound)
                {
                    driveletter = "P";
                }
                else if (string.IsNullOrEmpty(clientid))
                {
                    driveletter = "";
                }
                else if (clientid == "0")
                {
                    driveletter = "";
                }
                else if (clientid == "446")
                {
                    driveletter = "O";
                }
                else if (clientid == "2")
                {
                    // For client "2", the machines in this fixed list of names get no mapped
                    // drive, and every other machine gets O.
                    if (machineName != "DEVLAPTOP1" && machineName != "DESKTOP-CFP7ET0" && machineName != "DEVPC2" && machineName != "DESKTOP-K85NRSB" && machineName != "DESIGNPC3")
                    {
                        driveletter = "O";
                    }
                }
                else if (clientid == "237")
                {
                    driveletter = "O";
                }
                else
                {
                    driveletter = "";
                }

                // The boolean results of these three calls are not checked; each call logs its own
                // outcome.
                copyorderDBGUI(driveletter);

                copyorderDBfiles();               
                copyorderDBFilestoMapDrive(driveletter);
    
            }
            catch (Exception ex)
            {
                logText("------ Copying OrderDB.mde failed " + ex.ToString());
            }

            logText(GetCaller() + " - End");

        }

        /// <summary>
        /// Only logs whether each expected installed file exists. It changes nothing on disk.
        /// </summary>
        private void checkupdate()
        {
            logText(GetCaller() + " - Start");

            // Ten slots, of which five are filled. The empty slots stay null and are skipped by
            // the IsNullOrEmpty test.
            string[] filesToCheck = new string[10];


            filesToCheck[0] = orderDB2023Path + @"GUI\Welvivex2023.mde";

            filesToCheck[1] = orderDB2023Path + @"Database\JobInfo.mdb";
            filesToCheck[2] = orderDB2023Path + @"Database\Company.mdb";
            filesToCheck[3] = orderDB2023Path + @"Database\DatabaseW\Pricing.mde";
            filesToCheck[4] = orderDB2023Path + @"Database\DatabaseW\ColourFinishStyles.mde";


            foreach (var item in filesToCheck)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    if (File.Exists(item))
                        logText("------ File to check Ok - " + item);
                    else
                        logText("------ File to check Fail - " + item);
                }
            }
            logText(GetCaller() + " - End");

        }

        /// <summary>
        /// Deletes the contents of the Update staging folder after the copies, then logs the
        /// machine name. Deletion is skipped while a debugger is attached, so staged files survive
        /// debug runs.
        /// </summary>
        private void cleanup()
        {
            logText(GetCaller() + " - Start");

            string path = orderupdatePathMain;

            // Only the file name is kept, so a file in the staging folder with the same name as
            // the running executable is not deleted.
            string appName = Path.GetFileName(Application.ExecutablePath);
            try
            {
                if (Directory.Exists(path))
                {
                    DirectoryInfo DInfo = new DirectoryInfo(path);

                    if (!Debugger.IsAttached)
                    {
                        // Deletion only happens when the path contains "Welvivex", which keeps it
                        // inside the program's own folders.
                        if (path.Contains("Welvivex"))
                        {
                            foreach (FileInfo file in DInfo.GetFiles())
                            {
                                // The names are compared in upper case, so a difference in letter
                                // case does not stop the match.
                                if (file.Name.ToUpper() != appName.ToUpper())
                                {

                                    file.Delete();
                                }
                            }
                            // Deletes subfolders recursively, whatever their names, including
                            // Update\Update with all its staged files.
                            foreach (DirectoryInfo dir in DInfo.GetDirectories())
                            {
                                dir.Delete(true);
                            }
                        }
                    }
                

                }

            }
            catch (Exception ex)
            {
                logText("------ Failed to delete update folder/files " + ex.ToString());

            }
            logText("Machine Name: " + Environment.MachineName);

            logText(GetCaller() + " - End");

        }

        /// <summary>
        /// Removes backup folders created more than a month ago, checked against the current time,
        /// whose names begin with seven digits. A failure deleting one folder is logged and the
        /// loop moves on to the next.
        /// </summary>
        private void cleanupBackups()
        {
            try
            {
                if (Directory.Exists(backupPath2023))
                {


                    string[] backupdirs = Directory.GetDirectories(backupPath2023);

                    if (backupPath2023.Contains("Welvivex"))
                    {
                        foreach (string backupdir in backupdirs)
                        {
                            int result;
                            DirectoryInfo di = new DirectoryInfo(backupdir);
                            //when was this directory created
                            //1 month
                            if (di.CreationTime < DateTime.Now.AddMonths(-1))
                            {
                                // Seven digits at most reach 9,999,999, which always fits an int.
                                // A stamp name made by backupFiles passes this test, while a name
                                // such as "Manual copy" fails it and is kept.
                                if (int.TryParse(di.Name.Substring(0, 7), out result))
                                {
                                    try
                                    { Directory.Delete(backupdir, true); }
                                    catch (Exception ex)
                                    { logText(ex.ToString()); }

                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logText(ex.ToString());

            }
        }



        /// <summary>
        /// Only refreshes an existing install: the source and the destination must both exist, so
        /// C:\WelvivexMO is never created here.
        /// </summary>
        private void copyWelvivexMO()
        {

            logText(GetCaller() + " - Start");

            // This resolves to C:\Welvivex2023\Update\Update\WelvivexMO\WelvivexMO.mde.
            string src = System.IO.Path.Combine(orderupdatePath, "WelvivexMO\\WelvivexMO.mde");
            string dest = @"C:\WelvivexMO\WelvivexMO.mde";


            if (System.IO.File.Exists(dest) && System.IO.File.Exists(src))
            {
                logText("------ WelvivexMO found");


                try
                {
                    logText("------ Copying WelvivexMO files");
                    System.IO.File.Copy(src, dest, true);

                }
                catch (Exception ex)
                {

                    logText("------ Copying WelvivexMO failed " + ex.ToString());
                }

            }

            logText(GetCaller() + " - End");

        }

        /// <summary>
        /// Only reports: if scope.ico is present, it logs whether the listed DLL is also present.
        /// No file is copied or written.
        /// </summary>
        private void copyScopeLibrary()
        {
            logText(GetCaller() + " - Start");

            string src = ScopelibraryPath + @"DevExpress.Pdf.v22.1.Drawing.dll";
            string src2023 = ScopelibraryPath + @"scope.ico";



            if (System.IO.File.Exists(src2023))
            {

                if (System.IO.File.Exists(src))
                {
                    logText("------ Scope Library Updated");
                }
                else
                {
                    logText("------ Scope Library not Updated");
                }

            }

            logText(GetCaller() + " - End");

        }

        /// <summary>
        /// Replaces QSupport.exe in the support folder with the staged copy. The folder must exist.
        /// Under a debugger, the debug source and target paths are used, but the existence check
        /// still uses supportPath.
        /// </summary>
        private void qSupport()
        {
            logText(GetCaller() + " - Start");
            string dest = "";
            string src = "";

            try
            {
                logText("--- Checking for QSupport");
                if (Directory.Exists(supportPath))
                {
                    logText("------ QSupport folder found");

                    if (!Debugger.IsAttached)
                    {
                        src = orderupdatePath + @"Support\QSupport.exe";
                        dest = supportPath + @"QSupport.exe";
                    }
                    else
                    {
                        src = orderupdatePathDebug + @"Support\QSupport.exe";
                        dest = supportPathDebug + @"QSupport.exe";
                    }

                    // A failed delete is logged, and the copy below is still tried with overwrite
                    // turned on.
                    try
                    {
                        if (File.Exists(dest))
                        {
                            File.Delete(dest);
                        }
                    }
                    catch (Exception ex)
                    {
                        logText("------ Deleting QSupport.exe failed " + ex.ToString());

                    }

                    if (File.Exists(src))
                    {
                        try
                        {

                            System.IO.File.Copy(src, dest, true);
                            logText("------ Copied QSupport File: (" + src + " -> " + dest + ")");

                        }
                        catch (Exception)
                        {

                            logText("------ Could not copy File");
                        }

                    }
                    else
                    {
                        logText("------ QSupport not found");
                    }
                }

            }
            catch (Exception ex)
            {

                logText("------ Copying QSupport failed " + ex.ToString());
            }

            logText(GetCaller() + " - End");

        }

        /// <summary>
        /// Overwrites the collection file and the configuration file in the CV 2021 database folder
        /// with staged copies. This happens only when both that folder and its parent exist.
        /// </summary>
        private void copyCVfiles()
        {
            logText(GetCaller() + " - Start");

            // Both copies share one try, so if the first copy throws, the second is skipped. The
            // catch message names the .cvc file in either case.
            try
            {
                logText("------ Checking for CV " + cvpath);
                if (Directory.Exists(cvpath))
                {
                    logText("------ CV Path Found");
                    logText("------ Checking for CV " + cv21pathCopyTo);
                    if (Directory.Exists(cv21pathCopyTo))
                    {
                        logText("------ CV folder found");

                        //Path CVC
                        string src = orderupdatePath + @"CV2023\The Welvivex Collection.cvc";
                        string dest = cv21pathCopyTo + @"The Welvivex Collection.cvc";

                        if (File.Exists(src))
                        {
                            File.Copy(src, dest, true);
                            logText("------ File copied The Welvivex Collection.cvc (" + src + " -> " + dest + ")");
                        }
                        else
                            logText("------ Could not find The Welvivex Collection.cvc");


                        src = orderupdatePath + @"CV2023\21PMIL6.cfg";
                        dest = cv21pathCopyTo + @"21PMIL6.cfg";

                        if (File.Exists(src))
                        {
                            File.Copy(src, dest, true);
                            logText("------ File copied 21PMIL6.cfg (" + src + " -> " + dest + ")");
                        }
                        else
                            logText("------ Could not find 21PMIL6.cfg");

                    }else
                    {
                        logText("------ CV Folder doesnt exist " + cv21pathCopyTo);

                    }

                
                }
                else
                {
                    logText("------ CV Folder doesnt exist " + cvpath);

                }

            }
            catch (Exception ex)
            {
                logText("------ Copying The Welvivex Collection.cvc failed " + ex.ToString());
            }

            logText(GetCaller() + " - End");

        }

        /// <summary>
        /// Copies a folder tree recursively and never overwrites a file that already exists. It
        /// returns false after logging any exception. Files copied before the exception stay in
        /// place.
        /// </summary>
        private bool DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            try
            {

                DirectoryInfo dir = new DirectoryInfo(sourceDirName);


                if (!dir.Exists)
                {
                    throw new DirectoryNotFoundException(
                        "Source directory does not exist or could not be found: "
                        + sourceDirName);
                }


                DirectoryInfo[] dirs = dir.GetDirectories();

                if (!Directory.Exists(destDirName))
                {
                    Directory.CreateDirectory(destDirName);
                }


                FileInfo[] files = dir.GetFiles();

                foreach (FileInfo file in files)
                {
                    string temppath = Path.Combine(destDirName, file.Name);

                    // An existing destination file is kept, so running this again only adds files
                    // that are missing.
                    if (!File.Exists(temppath))
                        file.CopyTo(temppath, false);

                }

                if (copySubDirs)
                {
                    foreach (DirectoryInfo subdir in dirs)
                    {
                        string temppath = Path.Combine(destDirName, subdir.Name);

                        // The test looks at the whole destination path. For example, a subfolder
                        // named Update is skipped, and if the destination path already contains
                        // "Update", every subfolder is skipped.
                        if (!temppath.Contains("Update"))
                        {
                            // A nested call catches and logs its own failure, and its false result
                            // is not checked, so this call still returns true.
                            DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                logText("------ Failed to copy directory " + ex.ToString());
                return false;
            }

        }

        /// <summary>
        /// Formats a message and appends it to txtLog. Text containing "Start" gets a blank line
        /// before it and a timestamp. Otherwise, text containing "End" gets a timestamp and a
        /// trailing newline. Anything else is indented with a tab. The test is a plain substring
        /// match, so "Install Started" counts as a start line.
        /// </summary>
        public void logText(string lgtext)
        {
            if (lgtext.Contains("Start"))
                lgtext = Environment.NewLine + lgtext + " - " + DateTime.Now.ToString();
            else if (lgtext.Contains("End"))
                lgtext = lgtext + " - " + DateTime.Now.ToString() + Environment.NewLine;
            else
                lgtext = "\t" + lgtext;

            // The whole text is rebuilt on every call. The text box must exist, which is why
            // nothing can log before InitializeComponent has run.
            txtLog.Text = txtLog.Text + Environment.NewLine + lgtext;
        }

        /// <summary>
        /// Extracts the shortcut zip into a fresh folder and copies Welvivex2023.lnk to the GUI
        /// folder and the current user's desktop. The extracted folder is then removed.
        /// </summary>
        private void copyshortcut()
        {
            // Both paths are inside the staging folder, so this method must run before cleanup.
            string orderDBShortcutZipPath = orderupdatePath + @"Shortcut\OrderDBShortcut.zip";
            string orderDBShortcutExtractPathMain = orderupdatePath + @"Shortcut\Shortcut";

            logText(GetCaller() + " - Start");


            try
            {
                logText("------ Shortcut checking for " + orderDBShortcutZipPath);

                if (File.Exists(orderDBShortcutZipPath))
                {
                    logText("------ Extracting Shortcut using Inbuilt");
                    // ExtractToDirectory throws if a target file already exists, so any leftover
                    // folder from an earlier run is removed first.
                    if (Directory.Exists(orderDBShortcutExtractPathMain))
                        Directory.Delete(orderDBShortcutExtractPathMain, true);
                    ZipFile.ExtractToDirectory(orderDBShortcutZipPath, orderDBShortcutExtractPathMain);
                }



                // If the zip is missing but an older extracted folder remains, that older folder
                // is used here.
                if (Directory.Exists(orderDBShortcutExtractPathMain))
                {
                    Directory.CreateDirectory(orderDB2023GUIPath);

                    // Without the .lnk file nothing is copied, but the success message below is
                    // still logged and the folder is still deleted.
                    if (File.Exists(orderDBShortcutExtractPathMain + @"\Welvivex2023.lnk"))
                    {
                        File.Copy(orderDBShortcutExtractPathMain + @"\Welvivex2023.lnk", orderDB2023GUIPath + @"\Welvivex2023.lnk", true);
                        File.Copy(orderDBShortcutExtractPathMain + @"\Welvivex2023.lnk", Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\Welvivex2023.lnk", true);
                    }

                    logText("------ Shortcut Files Copied");

                    if (Directory.Exists(orderDBShortcutExtractPathMain))
                        Directory.Delete(orderDBShortcutExtractPathMain, true);
                    
                    logText("------ Shortcut Folder Deleted");
                }
                else
                {

                    logText("------ Shorcut Files Failed");
                }
            }
            catch (Exception ex)
            {

                logText("------ Shortcut Files Failed " + ex.ToString());
            }

            logText(GetCaller() + " - End");

        }

        /// <summary>
        /// Mails the full log text with the client name in the subject. Any failure, including a
        /// missing mail host setting, is only added to the text box, because savelog has already
        /// run.
        /// </summary>
        private void sendlog()
        {
            try
            {

                System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage();
                // No host is given here, so the parameterless SmtpClient takes host settings from
                // the application configuration. If there are none, Send throws and the catch logs
                // it.
                System.Net.Mail.SmtpClient SmtpServer = new System.Net.Mail.SmtpClient();
                // Port 587 together with EnableSsl starts TLS on a plain connection, rather than
                // opening TLS immediately.
                SmtpServer.Port = 587; //587
                SmtpServer.Credentials = new System.Net.NetworkCredential("itdept@company.example", "SMTP_PASSWORD_PLACEHOLDER");
                SmtpServer.EnableSsl = true;

                mail.From = new System.Net.Mail.MailAddress("installer@company.example");


                // Under a debugger there is no To recipient, so the message goes only to the Bcc
                // address.
                if (!Debugger.IsAttached)
                {
                    mail.To.Add("support@company.example");
                }

                mail.Bcc.Add("installer@company.example");

                mail.Subject = "OrderDB 2023 Installer Log - " + clientname;
                mail.Body = txtLog.Text;

                SmtpServer.Send(mail);

            }
            catch (Exception ex)
            {
                logText(ex.ToString());

            }

        }

        /// <summary>
        /// Replaces log.txt in the support folder with the current text box contents. It does
        /// nothing when the folder is missing, and a write error is only added to the text box.
        /// </summary>
        private void savelog()
        {
            try
            {
                if (Directory.Exists(supportPath))
                {
                    if (File.Exists(supportPath + "log.txt"))
                    {
                        File.Delete(supportPath + "log.txt");
                    }
                    File.WriteAllText(supportPath + "log.txt", txtLog.Text);
                }
            }
            catch (Exception ex)
            {
                logText(ex.ToString());

            }

        }
    }
}
