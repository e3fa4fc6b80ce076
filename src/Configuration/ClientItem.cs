/*
 * Represents one client entry: a Guid ID, a title and a file name. It reads the entry's creation
 * time from that file under the application data path, and sorts entries by title. Validation
 * first checks that all three fields are filled in. It then compares the entry against every entry
 * returned by ClientDB.GetItems and rejects a title or file name that another entry already uses.
 */
using System;
using System.IO;

namespace Postbook.Configuration
{
    public class ClientItem : IComparable
    {
        /// <summary>
        /// The constructor assigns a fresh Guid, so this field is Guid.Empty only if a caller sets
        /// it to Guid.Empty explicitly.
        /// </summary>
        Guid clientID;
        string title;
        string fileName;


        #region Public Properties

        public Guid ClientID
        {
            get { return clientID; }
            set { clientID = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public DateTime Created
        {
            get
            {
                DateTime rv = DateTime.MinValue;

                // Returns DateTime.MinValue when the file name is empty or no file exists at the
                // combined path.
                if (fileName != string.Empty)
                {
                    FileInfo fi = new FileInfo(System.IO.Path.Combine(Common.GetApplicationDataPath(), fileName));

                    if (fi.Exists)
                        rv = fi.CreationTime;
                }

                return rv;
            }
        }

        #endregion Public Properties


        #region Public Methods

        /// <summary>
        /// Sorting a collection of ClientItem orders it by Title using the culture-sensitive
        /// String.CompareTo. Any other argument type throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ClientItem)
            {
                ClientItem item = (ClientItem)obj;
                return this.Title.CompareTo(item.Title);
            }
            else
                throw new ArgumentException("Object is not ClientItem");
        }

        public ReturnValue ValidationResult
        {
            get
            {
                ReturnValue rv = ReturnValue.NoError;

                // The required-field check runs first, so the client list is read only for
                // complete entries.
                if ((clientID == Guid.Empty) || string.IsNullOrEmpty(title) || string.IsNullOrEmpty(fileName))
                {
                    rv = ReturnValue.RequiredFieldEmpty;
                }
                else
                {
                    bool recordExists = false;

                    foreach (ClientItem item in ClientDB.GetItems())
                    {
                        // Skipping the entry with the same ID lets an edited item pass against its
                        // own stored copy. A match on either title or file name is enough,
                        // compared case-insensitively, so "Home" and "HOME" collide.
                        if (item.ClientID != clientID)
                        {
                            if ((string.Compare(item.Title, title, StringComparison.OrdinalIgnoreCase) == 0) || (string.Compare(item.FileName, fileName, StringComparison.OrdinalIgnoreCase) == 0))
                            {
                                recordExists = true;
                                break;
                            }
                        }
                    }

                    if (recordExists)
                        return ReturnValue.RecordNotUnique;
                }

                return rv;
            }
        }

        #endregion Public Methods


        #region Constructors

        public ClientItem()
        {
            clientID = Guid.NewGuid();
        }

        #endregion Constructors
    }
}
