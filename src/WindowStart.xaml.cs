/*
 * Startup window that shows progress text and, one second after it has loaded, runs the
 * application's startup sequence on the UI thread. App_Start picks a client configuration, loads
 * the local configuration, checks for other running instances and tests the database connection,
 * trying alternative Access passwords if needed. It then compares the application and database
 * versions, offering a backed-up upgrade with optional restore, and runs the one-time first-run
 * setup. Afterwards it checks the license and hands over to the mail list, login, licensing or
 * settings window. The window's content can also be zoomed with Ctrl and the mouse wheel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Postbook.Configuration;
using Postbook.Data;

namespace Postbook
{
    public partial class WindowStart : Window
    {
        /// <summary>
        /// The getter reads only ScaleX, while the setter keeps X and Y equal. The setter resizes
        /// the window by the ratio of new to old scale: at width 400 and scale 1.0, setting 1.1
        /// gives width 400 / 1.0 * 1.1 = 440. Width and height are computed before the transform
        /// changes, because they divide by the old scale.
        /// </summary>
        private double ScaleFactor { get { return gridScaleTransform.ScaleX; } set { Width = Width / gridScaleTransform.ScaleX * value; Height = Height / gridScaleTransform.ScaleY * value; gridScaleTransform.ScaleX = value; gridScaleTransform.ScaleY = value; } }

        /// <summary>
        /// Fires once, one second after Window_Loaded starts it, and is stopped on its first tick,
        /// so App_Start runs a single time after the window is visible.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();

        public WindowStart()
        {
            InitializeComponent();
            try
            {
                this.Title = Common.GetWindowTitle();
                tbStatus.Text = Postbook.Properties.Resources.MessageText003;
                // Each status change is followed by Common.DoEvents before the next step, here and
                // throughout App_Start.
                Common.DoEvents();

                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            }
            catch (Exception)
            {
            }
        }

        // Postbuch-Anwendung starten
        private void App_Start()
        {
            // Every failure below ends in the catch at the bottom. The database-connection message
            // opens the settings window; any other message is shown and this window closes.
            try
            {
                // (Starte) Postbuch-Anwendung
                tbStatus.Text = Postbook.Properties.Resources.MessageText060; Common.DoEvents();

                // An empty file name is passed to LocalConfiguration.Open when no argument is
                // given and no client is chosen.
                string localConfigurationFilename = string.Empty;
                Dictionary<string, string> commandLineArgs = Common.GetCommandLineArgs(true);
                // The key is looked up in lower case.
                if (commandLineArgs.ContainsKey("LocalConfiguration".ToLower()))
                    localConfigurationFilename = commandLineArgs["LocalConfiguration".ToLower()];

                List<ClientItem> clientItems = ClientDB.GetItems();
                // The client chooser appears only without a command-line file and with more than
                // one client. With zero or one client, the empty name is used.
                if (localConfigurationFilename == string.Empty && clientItems.Count() > 1)
                {
                    // The buttons come from clientItems in list order, so the returned index
                    // points straight into it. With three clients, clicking the second returns 1,
                    // which gives clientItems[1].
                    int? resultButton = TaskDialogInterop.TaskDialog.Show(new TaskDialogInterop.TaskDialogOptions
                    {
                        Owner = this,
                        Title = Postbook.Properties.Resources.WindowTitle,
                        MainInstruction = "Mandant auswählen",
                        Content = "Es sind mehrere Mandanten definiert. Bitte treffen Sie Ihre Auswahl!",
                        CommandButtons = clientItems.Select(p => p.Title).ToArray()
                    }).CommandButtonResult;

                    ClientItem chosenClientItem = null;
                    // A null result means the dialog was left without a choice, and startup ends
                    // by closing the window.
                    if (resultButton != null) chosenClientItem = clientItems[(int)resultButton];
                    if (chosenClientItem != null) localConfigurationFilename = chosenClientItem.FileName;
                    else { Close(); return; }
                }

                // Lade lokale Konfiguration
                LocalConfiguration.Open(localConfigurationFilename);
                if (!LocalConfiguration.IsInitialized) throw new Exception(Postbook.Properties.Resources.MessageText061);

                // Prüfe ob bereits eine Instanz läuft
                tbStatus.Text = Postbook.Properties.Resources.MessageText062; Common.DoEvents();
                // This throws only when another instance is found and the local configuration
                // forbids multiple instances.
                if (Common.IsOtherInstanceRunning() && LocalConfiguration.AllowMultipleInstances == false) throw new Exception(Postbook.Properties.Resources.MessageText063);

                // Prüfe ob eine Datenbankverbindung hergestellt werden kann
                tbStatus.Text = Postbook.Properties.Resources.MessageText004; Common.DoEvents();
                bool IsConnected = SqlManager.ConnectionValid();

                // Prüfe ob MSAccess-Datenbank mit alternativem Datenbankpasswort geöffnet werden kann
                string alternativeMSAccessDatabasePassword = string.Empty;
                // Starts as the configured string, so ApplicationInfo.Open gets it unchanged when
                // the first connection test succeeds or the database is not Access.
                string alternativeMSJetConnectionString = LocalConfiguration.SqlManagerConnectionString;
                // The fallback runs only for Access and only after the configured connection
                // failed.
                if (IsConnected == false && LocalConfiguration.DatabaseType == DatabaseType.MSAccess)
                {
                    // Tries the product name followed by each major version from 4 up to one below
                    // the current major. With major 6, the suffixes 4 and 5 are tried. With major
                    // 4 or lower, the loop does not run.
                    for (int i = 4; i < Common.GetProductVersionMajor(); i++)
                    {
                        alternativeMSAccessDatabasePassword = Common.GetProductName() + i;
                        // The password is cut to its first 20 characters.
                        if (alternativeMSAccessDatabasePassword.Length > 20) alternativeMSAccessDatabasePassword = alternativeMSAccessDatabasePassword.Substring(0, 20);
                        alternativeMSJetConnectionString = Common.MSJetConnectionStringSetDatabasePassword(LocalConfiguration.SqlManagerConnectionString, alternativeMSAccessDatabasePassword);

                        // The first string that connects is kept in
                        // alternativeMSJetConnectionString and alternativeMSAccessDatabasePassword
                        // for ApplicationInfo.Open and the later password change.
                        if (SqlManager.ConnectionValid(LocalConfiguration.SqlManagerProvider, alternativeMSJetConnectionString))
                        {
                            IsConnected = true;
                            break;
                        }
                    }
                }
                // The catch recognises this exact message text and opens the local settings
                // instead of closing.
                if (IsConnected == false) throw new Exception(Postbook.Properties.Resources.MessageText007);

                // Lade Infos zur Anwendung
                tbStatus.Text = Postbook.Properties.Resources.MessageText064; Common.DoEvents();
                ApplicationInfo.Open(LocalConfiguration.SqlManagerProvider, alternativeMSJetConnectionString);
                if (!ApplicationInfo.IsInitialized) throw new Exception(Postbook.Properties.Resources.MessageText065);

                // Vergleiche Anwendungsversion mit Datenbankversion
                Version applicationVersion = Assembly.GetEntryAssembly().GetName().Version;
                // The revision is zeroed so that only major, minor and build are compared. The
                // database revision gets ".0" appended, so "5.0.0" becomes 5.0.0.0. A revision
                // that does not parse makes the Version constructor throw into the catch.
                applicationVersion = new Version(applicationVersion.Major, applicationVersion.Minor, applicationVersion.Build, 0);
                System.Version databaseVersion = new Version(ApplicationInfo.DatabaseRevision + ".0");

                // The upgrade is offered only when the database is older and has major 4 or
                // higher. With application 6.0.0 and database 5.0.0 it is offered. Database 3.x,
                // or a database newer than the application, goes to the version-conflict branch
                // below.
                if (databaseVersion.CompareTo(applicationVersion) == -1 && databaseVersion.Major >= 4)
                {
                    #region Eine niedrigere Datenbankversion als die Anwendung muss aktualisiert werden
                    // Answering No closes the window without changing the database.
                    if (TaskDialog.ShowQuestion(string.Format("Es besteht ein Versionsunterschied zwischen Anwendung (Version {0}.{1}.{2}) und Datenbank (Datenbank-Revision {3}). Soll die Datenbank aktualisiert werden?", applicationVersion.Major, applicationVersion.Minor, applicationVersion.Build, ApplicationInfo.DatabaseRevision), "Wichtige Hinweise: Nach der Aktualisierung können andere zur bisherigen Version der Postbuch-Datenbank kompatible Anwendungen möglicherweise nicht mehr auf die Postbuch-Datenbank zugreifen. Vor der Aktualisierung wird eine Datenbanksicherung erstellt.", MessageBoxResult.Yes) == MessageBoxResult.Yes)
                    {
                        // Sichere Datenbank vor dem Update
                        string databaseBackupFilename = string.Empty;
                        // The backup is taken before any change. Its file name carries a timestamp
                        // to the second, so backups do not overwrite each other. For other
                        // database types no backup is made and the name stays empty.
                        switch (LocalConfiguration.DatabaseType)
                        {
                            case DatabaseType.MSAccess:
                                // The backup name uses the name of the current .mdb file without
                                // extension. A failed backup throws MessageText081 and stops
                                // before anything is changed.
                                databaseBackupFilename = string.Format("{0}.backup_{1}.mdb", Path.GetFileNameWithoutExtension(Common.GetMSJetDatabasePath()), DateTime.Now.ToString("yyyy_MM_dd_HHmmss"));
                                tbStatus.Text = "Sichere Postbuch-Datenbank in Datei '" + databaseBackupFilename + "' ..."; Common.DoEvents();
                                if (Common.MSJetBackupDatabase(null, databaseBackupFilename) != ReturnValue.NoError) throw new Exception(Postbook.Properties.Resources.MessageText081);
                                break;
                            case DatabaseType.MSSqlServer:
                                databaseBackupFilename = Common.GetMSSqlServerDatabaseName() + "_backup_" + DateTime.Now.ToString("yyyy_MM_dd_HHmmss") + ".bak";
                                tbStatus.Text = string.Format("Sichere Postbuch-Datenbank in Datei '{0}' ...", databaseBackupFilename); Common.DoEvents();
                                if (Common.MSSqlServerBackupDatabase(databaseBackupFilename, "Datenbank-Sicherung Postbuch vor Datenbank-Update") != ReturnValue.NoError) throw new Exception(Postbook.Properties.Resources.MessageText081);
                                break;
                        }

                        // Aktualisiere Datenbank-Update
                        tbStatus.Text = Postbook.Properties.Resources.MessageText082; Common.DoEvents();
                        if (LocalConfiguration.DatabaseType == DatabaseType.MSAccess)
                        {
                            // Access only: switches the password from the one that connected to
                            // the product name plus the current major version, using the
                            // alternative connection string, before any script runs.
                            if (Common.MSJetChangeDatabasePassword(alternativeMSJetConnectionString, alternativeMSAccessDatabasePassword, Common.GetProductName() + Common.GetProductVersionMajor()) != ReturnValue.NoError)
                                throw new Exception();
                        }

                        // Ermittle Datenbank-Update-Dateien
                        string updatePath = string.Empty, updateFileExtension = string.Empty;
                        // The scripts lie in a subfolder of the application path per database
                        // type: .txt files for Jet and .sql files for SQL Server.
                        switch (LocalConfiguration.DatabaseType)
                        {
                            case DatabaseType.MSAccess:
                                updatePath = Path.Combine(Common.GetApplicationPath(), "Updates", "Microsoft Jet");
                                updateFileExtension = ".txt";
                                break;
                            case DatabaseType.MSSqlServer:
                                updatePath = Path.Combine(Common.GetApplicationPath(), "Updates", "Microsoft SQL Server");
                                updateFileExtension = ".sql";
                                break;
                        }

                        // Ermittle Datenbank-Update-Dateien
                        List<string> updateFilenames = new List<string>();
                        // Scripts are chained by version: 4.0.0 runs 5.0.0 then 6.0.0, and 5.0.0
                        // runs 6.0.0 only. Any other older version of major 4 or higher leaves the
                        // list empty, so no script runs and the success message is shown.
                        if (databaseVersion == new Version(4, 0, 0, 0))
                        {
                            updateFilenames.Add("5.0.0" + updateFileExtension);
                            updateFilenames.Add("6.0.0" + updateFileExtension);
                        }
                        else if (databaseVersion == new Version(5, 0, 0, 0))
                        {
                            updateFilenames.Add("6.0.0" + updateFileExtension);
                        }

                        // Führe Datenbank-Update-Dateien aus
                        try
                        {
                            // The scripts run in list order. The first one that fails throws into
                            // the catch, and the remaining scripts are skipped.
                            foreach (string updateFilename in updateFilenames)
                            {
                                tbStatus.Text = string.Format("Verarbeite Datei '{0}' ...", updateFilename); Common.DoEvents();
                                switch (LocalConfiguration.DatabaseType)
                                {
                                    case DatabaseType.MSAccess:
                                        if (Common.MSJetExecuteScript(Path.Combine(updatePath, updateFilename)) != ReturnValue.NoError) throw new Exception();
                                        break;
                                    case DatabaseType.MSSqlServer:
                                        if (Common.MSSqlServerExecuteScript(Path.Combine(updatePath, updateFilename)) != ReturnValue.NoError) throw new Exception();
                                        break;
                                }
                            }
                        }
                        // Beim Update aufgetretenen Fehler anzeigen und ggf. sei der Datensicherung wiederherstellen
                        catch
                        {
                            // Only SQL Server gets an extra message text in the restore question.
                            string extraMessageText = string.Empty;
                            switch (LocalConfiguration.DatabaseType)
                            {
                                case DatabaseType.MSAccess:
                                    break;
                                case DatabaseType.MSSqlServer:
                                    extraMessageText = Postbook.Properties.Resources.MessageText084;
                                    break;
                            }

                            // The restore is offered only after a failed script. Restore errors
                            // throw MessageText085 or MessageText086 into the outer catch, which
                            // shows them and closes the window.
                            if (TaskDialog.ShowQuestion(Postbook.Properties.Resources.MessageText083, extraMessageText, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                            {
                                tbStatus.Text = string.Format("Wiederherstelle Postbuch-Datenbank aus Datei '{0}' ...", databaseBackupFilename); Common.DoEvents();
                                switch (LocalConfiguration.DatabaseType)
                                {
                                    case DatabaseType.MSAccess:
                                        if (Common.MSJetRestoreDatabase(null, databaseBackupFilename) != ReturnValue.NoError) throw new Exception(Postbook.Properties.Resources.MessageText085);
                                        break;
                                    case DatabaseType.MSSqlServer:
                                        if (Common.MSSqlServerRestoreDatabase(null, databaseBackupFilename) != ReturnValue.NoError) throw new Exception(Postbook.Properties.Resources.MessageText086);
                                        break;
                                }
                                TaskDialog.ShowInformation(Postbook.Properties.Resources.MessageText087);
                                // After a restore the window closes instead of continuing startup.
                                Close();
                                return;
                            }
                            else { Close(); return; }
                        }

                        // After a successful upgrade the window also closes; startup does not go
                        // on to the license check.
                        TaskDialog.ShowInformation(Postbook.Properties.Resources.MessageText088);
                        Close();
                        return;
                    }
                    else { Close(); return; }
                    #endregion                
                }
                else if (databaseVersion.CompareTo(applicationVersion) != 0)
                {
                    // Reached for any difference other than an upgradable older database. The
                    // major, minor and build are read again from the entry assembly.
                    throw new Exception(string.Format("Es besteht ein Versionskonflikt zwischen Anwendung (Version {0}.{1}.{2}) und Datenbank (Datenbank-Revision {3}). Die Anwendung wird beendet.", Assembly.GetEntryAssembly().GetName().Version.Major, Assembly.GetEntryAssembly().GetName().Version.Minor, Assembly.GetEntryAssembly().GetName().Version.Build, ApplicationInfo.DatabaseRevision));
                }

                // Prüfe FirstRunDate
                if (ApplicationInfo.FirstRunDateTime == null)
                {
                    // Set only once, when no first-run date is stored yet, and saved straight
                    // away.
                    ApplicationInfo.FirstRunDateTime = DateTime.Now;
                    ApplicationInfo.Update();
                }

                // Lade globale Konfiguration
                tbStatus.Text = Postbook.Properties.Resources.MessageText005; Common.DoEvents();
                // The global configuration is loaded for the stored license level and is also used
                // by the first-run setup below.
                GlobalConfiguration.Open(ApplicationInfo.LicenseLevel);
                if (!GlobalConfiguration.IsInitialized) throw new Exception(Postbook.Properties.Resources.MessageText008);

                // Prüfe Ausführung wegen alter Datenmodellrevision
                tbStatus.Text = Postbook.Properties.Resources.MessageText066; Common.DoEvents();

                // Eine Ersteinrichtung ist bisher nicht durchgeführt
                if (ApplicationInfo.FirstRunSetupRequired)
                {
                    tbStatus.Text = Postbook.Properties.Resources.MessageText103; Common.DoEvents();
                    TaskDialogInterop.TaskDialogOptions taskDialogOptions = new TaskDialogInterop.TaskDialogOptions();
                    taskDialogOptions.Owner = this;
                    taskDialogOptions.Title = Postbook.Properties.Resources.WindowTitle;
                    taskDialogOptions.MainInstruction = "Postbuch für die erste Verwendung einrichten";
                    taskDialogOptions.Content = "Sie starten Postbuch zum ersten Mal. Bevor Sie mit der Anwendung arbeiten können, müssen Sie einmalig festlegen, ob jeder Postvorgang einer Person bzw. einer Organisationseinheit in Ihrem Hause zugeordnet werden soll (Personenbezug).";
                    taskDialogOptions.CommandButtons = new string[] { "Entscheidungshilfe", "Einfach (ohne Personenbezug)", "Erweitert (mit Personenbezug)" };
                    int? resultButton = null;
                    bool doExit = false;
                    // Button 0 opens the decision-help window modally and then shows the dialog
                    // again. Any other result, including null when the dialog is dismissed, ends
                    // the loop.
                    do
                    {
                        resultButton = TaskDialogInterop.TaskDialog.Show(taskDialogOptions).CommandButtonResult;
                        switch (resultButton)
                        {
                            case 0:
                                new WindowFirstRunSetup { Owner = this }.ShowDialog();
                                break;
                            default:
                                doExit = true;
                                break;
                        }
                    } while (doExit == false);

                    string firstRunSetupMessageText = string.Empty;
                    bool? referToPerson = null;
                    // Button 1 means without person reference (false), and button 2 means with
                    // person reference (true).
                    if (resultButton != null
                        && (resultButton == 1
                        || resultButton == 2)
                        )
                    {
                        switch (resultButton)
                        {
                            case 1:
                                firstRunSetupMessageText = Postbook.Properties.Resources.MessageText067;
                                referToPerson = false;
                                break;
                            case 2:
                                firstRunSetupMessageText = Postbook.Properties.Resources.MessageText068;
                                referToPerson = true;
                                break;
                        }
                    }
                    // OK saves the current year as FirstYear and the chosen ReferToPerson, then
                    // clears the setup flag. A failed save throws an exception without a message.
                    if (TaskDialog.ShowInformation(firstRunSetupMessageText, string.Empty, cancelButton: true) == MessageBoxResult.OK)
                    {
                        GlobalConfiguration.FirstYear = DateTime.Now.Year;
                        GlobalConfiguration.ReferToPerson = (bool)referToPerson;
                        if (!GlobalConfiguration.Update(ApplicationInfo.LicenseLevel)) throw new Exception();
                        ApplicationInfo.FirstRunSetupRequired = false;
                        if (!ApplicationInfo.Update()) throw new Exception();
                        
                        // Restarts the whole sequence from the beginning. With the flag now
                        // cleared, the setup is skipped and the license check is reached.
                        App_Start();
                    }
                    else Close();
                    // Returning here keeps the outer call from going on to the license check,
                    // which the recursive call or Close has already dealt with.
                    return;
                }

                // Lade lokale Benutzerkonfiguration und prüfe Lizenzierung
                tbStatus.Text = Postbook.Properties.Resources.MessageText006; Common.DoEvents();
                // An invalid license leads to the licensing window instead of the application
                // windows.
                if (Common.IsValidLicense(ApplicationInfo.LicenseLevel, LocalConfiguration.LicenseKey))
                {
                    // With a person reference a user must be known, so Windows login or the login
                    // window follows. Without it, the mail list opens directly.
                    if (GlobalConfiguration.ReferToPerson == true)
                    {
                        if (GlobalConfiguration.EnableWindowsAuthentication == true)
                        {
                            // Bei unveränderter Anwenderrolle über Windows-Anmeldekennung anmelden
                            bool doWindowsAuthentication = true;
                            // Holding Escape at this moment lets the user skip the Windows login
                            // after confirming the question, which leads to the login window.
                            if (Keyboard.IsKeyDown(Key.Escape))
                                if (TaskDialog.ShowQuestion(Postbook.Properties.Resources.MessageText102, string.Empty) == MessageBoxResult.Yes)
                                    doWindowsAuthentication = false;

                            if (doWindowsAuthentication == true)
                            {
                                // The person is looked up by the current Windows account's SID
                                // string. Only a person whose status is Online gets a user
                                // configuration.
                                Definitions.PersonItem personItem = Definitions.PersonDB.Open(WindowsIdentity.GetCurrent().User.ToString());
                                if (personItem != null && personItem.StatusID == Convert.ToInt16(Status.Online))
                                    UserConfiguration.Open(personItem.PersonID);
                                personItem = null;
                            }
                        }
                        // Not initialized when Windows login is disabled, was skipped, or found no
                        // online person; then the login window is shown.
                        if (UserConfiguration.IsInitialized)
                        {
                            WindowMailList windowMailList = new WindowMailList();
                            // The next window is made Application.Current.MainWindow before this
                            // one closes and is shown afterwards; the same order is used for every
                            // hand-over below.
                            Application.Current.MainWindow = windowMailList;
                            this.Close();
                            windowMailList.Show();
                            
                        }
                        else
                        {
                            WindowLogin windowLogin = new WindowLogin();
                            Application.Current.MainWindow = windowLogin;
                            this.Close();
                            windowLogin.Show();
                        }
                    }
                    else
                    {
                        WindowMailList windowMailList = new WindowMailList();
                        Application.Current.MainWindow = windowMailList;
                        this.Close();
                        windowMailList.Show();
                    }
                }
                else
                {
                    WindowLicensing windowLicensing = new WindowLicensing();
                    Application.Current.MainWindow = windowLicensing;
                    this.Close();
                    windowLicensing.Show();
                }
            }
            catch (Exception ex)
            {
                // The connection failure is recognised by its message text. It opens the local
                // settings so the connection can be corrected, instead of ending the application.
                if (ex.Message == Postbook.Properties.Resources.MessageText007)
                {
                    TaskDialog.ShowError(ex.Message);
                    WindowSettings windowSettings = new WindowSettings(null);
                    // The settings window opens in local-settings mode, centred on the screen and
                    // visible in the taskbar, since it replaces this window as main window.
                    windowSettings.WindowMode = WindowSettingsMode.LocalSettings;
                    windowSettings.ShowInTaskbar = true;
                    windowSettings.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    Application.Current.MainWindow = windowSettings;
                    this.Close();
                    windowSettings.Show();
                }
                else
                {
                    TaskDialog.ShowError(ex.Message);
                    Close();
                }
            }
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Stopped before App_Start because App_Start shows modal dialogs, during which a
            // running timer could tick again and start a second pass.
            dispatcherTimer.Stop();
            App_Start();
        }

        // Vergrößert bzw. verkleinert den Inhalt des Fensters wenn die Strg-Taste gedrückt ist und das Mausrad bewegt wird
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);
            // Zooming needs either Ctrl key to be held. Plain wheel movement only does what the
            // base class does.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Steps of 0.1, growing only while below 2 and shrinking only while above 0.5.
                // From 1.0, one step up gives 1.1 and one step down gives 0.9.
                if (args.Delta > 0 && ScaleFactor < 2)
                {
                    ScaleFactor += 0.1;
                }
                else if (args.Delta < 0 && ScaleFactor > 0.5)
                {
                    ScaleFactor -= 0.1;
                }
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starting the timer here rather than in the constructor means App_Start runs no
            // earlier than one second after the window has loaded.
            dispatcherTimer.Start();
        }
    }
}
