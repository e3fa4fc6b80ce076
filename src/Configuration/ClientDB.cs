/*
 * Manages client instances kept in the application data folder; each instance has an XML settings
 * file matching postbook*.ini, an .mdb database file and a documents folder. AddNew builds a new
 * instance from the copies under Defaults and points the copied settings at the new database and
 * folder. Update renames all three when a client's title changes, and Delete removes them.
 * GetItems rebuilds the client list on every call by reading each matching ini file, and Open and
 * Update look clients up through it. Failures come back as ReturnValue.UndefinedError rather than
 * as exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Postbook.Data;

namespace Postbook.Configuration
{
    public static class ClientDB
    {
        /// <summary>
        /// Returns the item's own validation result, when that is not NoError, before anything on
        /// disk is touched.
        /// </summary>
        public static ReturnValue AddNew(ClientItem Item)
        {
            if (Item == null)
                return ReturnValue.UndefinedError;

            ReturnValue result;
            result = Item.ValidationResult;
            if (result != ReturnValue.NoError)
                return result;

            // All three targets are derived from the item. The ini path comes from FileName, and
            // the database sits beside it with the extension changed, so postbook2.ini gives
            // postbook2.mdb. The documents folder is named from the lowercased title.
            string iniSourcePathAndFileName = Path.Combine(Common.GetApplicationDataPath(), Item.FileName);
            string mdbSourceFileName = Path.ChangeExtension(Item.FileName, "mdb");
            string mdbFilePathAndName = Path.Combine(Common.GetApplicationDataPath(), mdbSourceFileName);
            string pathDocuments = Path.Combine(Common.GetApplicationDataPath(), Common.GetValidFileName($"Documents.{Item.Title.ToLower()}", true));

            // Refuses to overwrite an existing instance. Since none of the three targets exists
            // past this point, the cleanup below can delete whatever it finds as this call's own
            // output.
            try
            {
                // verifying if files to copy exists
                if (File.Exists(iniSourcePathAndFileName) || File.Exists(mdbFilePathAndName) || Directory.Exists(pathDocuments))
                    throw new Exception();
            }
            catch
            { 
                return ReturnValue.UndefinedError;   
            }

            try
            {
                // File.Copy without the overwrite flag throws if a target has appeared in the
                // meantime, and that also lands in the cleanup.
                File.Copy(Path.Combine(Common.GetApplicationDataPath(), "Defaults", "postbook.ini"), iniSourcePathAndFileName);
                File.Copy(Path.Combine(Common.GetApplicationDataPath(), "Defaults", "postbook.mdb"), mdbFilePathAndName);
                Directory.CreateDirectory(pathDocuments);

                // modifying file copy
                XmlDocument xmlDoc_source = new XmlDocument();
                xmlDoc_source.Load(iniSourcePathAndFileName);
                xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/ClientID").InnerText = Item.ClientID.ToString();
                xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/Title").InnerText = Item.Title;
                xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/PathDocuments").InnerText = pathDocuments;
                // The default settings name postbook.mdb in the connection string, and replacing
                // that text points the copy at its own database.
                xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/SqlManager_ConnectionString").InnerText =
                    xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/SqlManager_ConnectionString")
                        .InnerText.Replace("postbook.mdb", mdbSourceFileName);
                xmlDoc_source.Save(Path.Combine(Common.GetApplicationDataPath(), iniSourcePathAndFileName));

                return ReturnValue.NoError;
            }
            catch
            {
                // failed to create instance, so delete files if they exists
                if (File.Exists(iniSourcePathAndFileName))
                    File.Delete(iniSourcePathAndFileName);

                if (File.Exists(mdbFilePathAndName))
                    File.Delete(mdbFilePathAndName);

                if (Directory.Exists(pathDocuments))
                    Directory.Delete(pathDocuments, true);

                return ReturnValue.UndefinedError;
            }
        }
        /// <summary>
        /// Linear search over a freshly read GetItems list; returns null when no ini file carries
        /// the given ClientID.
        /// </summary>
        public static ClientItem Open(Guid ClientID)
        {
            ClientItem result = null;

            foreach (ClientItem item in GetItems())
                if (item.ClientID == ClientID)
                {
                    result = item;
                    break;
                }

            return result;
        }
        /// <summary>
        /// Acts only on a title change. The stored item is found by ClientID, and if its title
        /// already matches, NoError is returned without writing anything. Nothing else from the
        /// item is written here.
        /// </summary>
        public static ReturnValue Update(ClientItem Item)
        {
            if (Item == null)
                return ReturnValue.UndefinedError;

            ReturnValue result;
            result = Item.ValidationResult;
            if (result != ReturnValue.NoError)
                return result;

            string oldIniSourcePathAndFileName, iniSourcePathAndFileName;
            string oldTitle;
            string oldMdbFilePathAndName, mdbFilePathAndName, mdbSourceFileName;
            string oldPathDocuments, pathDocuments;

            // getting previous title and clientId
            ClientItem oldItem = ClientDB.Open(Item.ClientID);

            if (oldItem != null)
            {
                oldTitle = oldItem.Title;
                oldIniSourcePathAndFileName = Path.Combine(Common.GetApplicationDataPath(), oldItem.FileName);
            }
            else
            {
                return ReturnValue.UndefinedError;
            }

            if (oldTitle == Item.Title)
                return ReturnValue.NoError;

            // getting previous paths for files
            try
            {
                // The current documents folder and database path are read from the old ini rather
                // than rebuilt from the old title, so the moves start from the paths actually in
                // use.
                XmlDocument xmlDoc_source = new XmlDocument();
                xmlDoc_source.Load(oldIniSourcePathAndFileName);
                oldPathDocuments = xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/PathDocuments").InnerText;
                string sqlManagerConnectionString = SqlManager.UnmaskConnectionString(xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/SqlManager_ConnectionString").InnerText);
                // Takes the text after the first "Data Source=" (matched in any case) up to the
                // next semicolon, trimmed. For example, "Provider=X;Data
                // Source=C:\App\postbook2.mdb;" yields C:\App\postbook2.mdb. If no semicolon
                // follows, Substring throws and the method returns UndefinedError.
                oldMdbFilePathAndName = sqlManagerConnectionString.Substring(sqlManagerConnectionString.IndexOf("Data Source=", StringComparison.OrdinalIgnoreCase) + "Data Source=".Length).Substring(0, sqlManagerConnectionString.Substring(sqlManagerConnectionString.IndexOf("Data Source=", StringComparison.OrdinalIgnoreCase) + "Data Source=".Length).IndexOf(";")).Trim();
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }

            // renaming files
            iniSourcePathAndFileName = Path.Combine(Common.GetApplicationDataPath(), Item.FileName);
            mdbSourceFileName = Path.ChangeExtension(Item.FileName, "mdb");
            mdbFilePathAndName = Path.Combine(Common.GetApplicationDataPath(), mdbSourceFileName);
            pathDocuments = Path.Combine(Common.GetApplicationDataPath(), Common.GetValidFileName($"Documents.{Item.Title.ToLower()}", true));

            // These flags record which moves succeeded, so the rollback undoes only those, in
            // reverse order.
            bool iniMoved = false, mdbMoved = false, docsMoved = false;

            try
            {
                // verifying if files to rename doesn't exists
                if (File.Exists(iniSourcePathAndFileName))
                    throw new Exception();

                // Only the new ini name is checked beforehand. If the database or documents target
                // already exists, File.Move or Directory.Move throws, and the rollback restores
                // whatever was already moved.
                File.Move(oldIniSourcePathAndFileName, iniSourcePathAndFileName);
                iniMoved = true;

                // A database or documents folder outside the application data folder is neither
                // moved nor re-pointed in the ini; only those inside it follow the new title.
                if (oldMdbFilePathAndName.StartsWith(Common.GetApplicationDataPath()))
                {
                    File.Move(oldMdbFilePathAndName, mdbFilePathAndName);
                    mdbMoved = true;
                }

                if (oldPathDocuments.StartsWith(Common.GetApplicationDataPath()))
                {
                    Directory.Move(oldPathDocuments, pathDocuments);
                    docsMoved = true;
                }

                // modifying file copy
                XmlDocument xmlDoc_source = new XmlDocument();

                xmlDoc_source.Load(iniSourcePathAndFileName);
                xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/Title").InnerText = Item.Title;
                if (oldPathDocuments.StartsWith(Common.GetApplicationDataPath()))
                    xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/PathDocuments").InnerText = pathDocuments;
                // Swaps only the old database file name inside the connection string, keeping its
                // folder and other settings.
                if (oldMdbFilePathAndName.StartsWith(Common.GetApplicationDataPath()))
                    xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/SqlManager_ConnectionString").InnerText =
                    xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/SqlManager_ConnectionString").InnerText.Replace(Path.GetFileName(oldMdbFilePathAndName), mdbSourceFileName);
                xmlDoc_source.Save(Path.Combine(Common.GetApplicationDataPath(), iniSourcePathAndFileName));

                return ReturnValue.NoError;
            }
            catch
            {
                // failed to rename, so restore previous names
                try
                {
                    if (docsMoved)
                        Directory.Move(pathDocuments, oldPathDocuments);

                    if (mdbMoved)
                        File.Move(mdbFilePathAndName, oldMdbFilePathAndName);

                    if (iniMoved)
                        File.Move(iniSourcePathAndFileName, oldIniSourcePathAndFileName);
                }
                catch
                { }

                return ReturnValue.UndefinedError;
            }
        }
        /// <summary>
        /// Reads the database path and documents folder from the item's ini before deleting
        /// anything, using the same Data Source parsing as Update; if the ini cannot be read,
        /// nothing is deleted.
        /// </summary>
        public static ReturnValue Delete(ClientItem Item)
        {
            if (Item == null)
                return ReturnValue.UndefinedError;

            string mdbFilePathAndName;
            string pathDocuments;

            try
            {
                XmlDocument xmlDoc_source = new XmlDocument();
                xmlDoc_source.Load(Path.Combine(Common.GetApplicationDataPath(), Item.FileName));
                pathDocuments = xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/PathDocuments").InnerText;
                string sqlManagerConnectionString = SqlManager.UnmaskConnectionString(xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/SqlManager_ConnectionString").InnerText);
                mdbFilePathAndName = sqlManagerConnectionString.Substring(sqlManagerConnectionString.IndexOf("Data Source=", StringComparison.OrdinalIgnoreCase) + "Data Source=".Length).Substring(0, sqlManagerConnectionString.Substring(sqlManagerConnectionString.IndexOf("Data Source=", StringComparison.OrdinalIgnoreCase) + "Data Source=".Length).IndexOf(";")).Trim();
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }

            string iniSourcePathAndFileName = Path.Combine(Common.GetApplicationDataPath(), Item.FileName);

            try
            {
                // The ini is deleted first. If a later delete fails, UndefinedError is returned
                // with the ini already gone, so the client no longer appears in GetItems.
                if (File.Exists(iniSourcePathAndFileName))
                    File.Delete(iniSourcePathAndFileName);

                // A database or folder outside the application data folder is left in place.
                if (mdbFilePathAndName.StartsWith(Common.GetApplicationDataPath()))
                    if (File.Exists(mdbFilePathAndName))
                        File.Delete(mdbFilePathAndName);

                if (pathDocuments.StartsWith(Common.GetApplicationDataPath()))
                    if (Directory.Exists(pathDocuments))
                        Directory.Delete(pathDocuments, true);

                return ReturnValue.NoError;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Scans postbook*.ini in the application data folder; a file without a ClientID or Title
        /// node is skipped.
        /// </summary>
        public static List<ClientItem> GetItems()
        {
            List<ClientItem> result = new List<ClientItem>();
            try
            {
                DirectoryInfo dir = new DirectoryInfo(Common.GetApplicationDataPath());
                foreach (FileInfo file in dir.GetFiles("postbook*.ini"))
                {
                    XmlDocument xmlDoc_source = new XmlDocument();
                    xmlDoc_source.Load(file.FullName);
                    XmlNode nodeClientID = xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/ClientID");
                    XmlNode nodeTitle = xmlDoc_source.DocumentElement.SelectSingleNode("/LocalConfiguration/Title");

                    if (nodeClientID != null && nodeTitle != null)
                        result.Add(new ClientItem { ClientID = new Guid(nodeClientID.InnerText), Title = nodeTitle.InnerText, FileName = file.Name });
                }
                // Sorting uses ClientItem's own ordering. Any exception, such as malformed XML or
                // a ClientID that is not a Guid, ends the scan and returns the items gathered so
                // far, unsorted.
                result.Sort();
            }
            catch
            { }
            return result;
        }

        /// <summary>
        /// Rereads every ini file, so it costs as much as GetItems.
        /// </summary>
        public static int GetItemsCount()
        {
            return GetItems().Count;
        }
    }
}
