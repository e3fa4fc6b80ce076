/*
 * Shared static helpers for a WPF desktop application. They cover string encryption and hashing,
 * XML (de)serialization, unit and size formatting, paths, versions and OS details, colours read
 * from LocalConfiguration, and saving and restoring DataGrid column layouts through ColumnInfo.
 * They also check licenses and back up, restore or run scripts against an Access (Jet) or SQL
 * Server database. The parameterless Rijndael pair derives its key from the entry assembly's
 * product name and major version, so text only decrypts under the same product and major version
 * that encrypted it. IsValidLicenseKey hashes the same product values together with the machine
 * name and LocalConfiguration.Title. The database helpers read the configured connection string
 * through SqlManager and report failures as ReturnValue.UndefinedError instead of throwing.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Xml.Serialization;

using Microsoft.Win32;

using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows;

using Postbook.Data;
using Postbook.Configuration;
using Postbook.Properties;

namespace Postbook
{
    #region Enumerations
    #endregion

    #region Structures
    /// <summary>
    /// Snapshot of one DataGrid column's layout. GetColumnInfo builds a list of these and
    /// SetColumnInfo applies them back, matching columns by Name.
    /// </summary>
    public struct ColumnInfo
    {
        /// <summary>
        /// Column name as returned by GetName, i.e. the window field name after its first
        /// underscore; empty when no window field refers to the column, so several entries can
        /// share an empty name.
        /// </summary>
        public string Name;
        /// <summary>
        /// Zero-based position in the grid's display order; SetColumnInfo sorts by this value
        /// before applying it.
        /// </summary>
        public int DisplayIndex;
        /// <summary>
        /// True only when the column was Visibility.Visible; SetColumnInfo turns false into Hidden,
        /// not Collapsed.
        /// </summary>
        public bool Visible;

        /// <summary>
        /// Parameters carry the field names, so each assignment below reaches the field through
        /// this.
        /// </summary>
        public ColumnInfo(string Name, int DisplayIndex, bool Visible)
        {
            this.Name = Name;
            this.DisplayIndex = DisplayIndex;
            this.Visible = Visible;
        }
    }

    #endregion

    #region Class Common
    /// <summary>
    /// Allgemeine Methoden.
    /// </summary>
    public static class Common
    {
        #region Private Methods
        /// <summary>
        /// Fügt eine Sicherheitsberechtigung zu einem Ordner/Datei hinzu.
        /// Der Zugriff ist erlaubt bzw. wird verweigert.
        /// </summary>
        /// <param name="Path">Der vollständige Pfad zur Datei.</param>
        /// <param name="Account">Konto.</param>
        /// <param name="Rights">Recht.</param>
        /// <param name="ControlType">Zugriff erlauben oder verweigern.</param>
        private static void AddSecurity(
            string Path,
            string Account,
            FileSystemRights Rights,
            AccessControlType ControlType
            )
        {
            // GetAttributes throws when Path does not exist, so the target must already be
            // present; the Directory flag decides which of the two ACL branches runs.
            if ((File.GetAttributes(Path) & FileAttributes.Directory) == FileAttributes.Directory)
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(Path);

                DirectorySecurity directorySecurity = directoryInfo.GetAccessControl();
                // The container and object inherit flags make the new rule apply to subfolders and
                // files inside the directory as well; PropagationFlags.None keeps it on the
                // directory itself too.
                directorySecurity.AddAccessRule(new FileSystemAccessRule(Account, Rights, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, ControlType));
                // AddAccessRule only changes the in-memory security object; nothing reaches the
                // file system until SetAccessControl writes it back.
                directoryInfo.SetAccessControl(directorySecurity);
            }
            else
            {
                FileInfo fileInfo = new FileInfo(Path);

                FileSecurity fileSecurity = fileInfo.GetAccessControl();
                // Files cannot pass inheritance on, so the rule is built with the overload that
                // takes no inheritance or propagation flags.
                fileSecurity.AddAccessRule(new FileSystemAccessRule(Account, Rights, ControlType));
                fileInfo.SetAccessControl(fileSecurity);
            }
        }

        /// <summary>
        /// Entschlüsselt Daten mit Rijndael.
        /// </summary>
        /// <param name="CipherData">Die zu entschlüsselnden Daten.</param>
        /// <param name="Key">Der geheime Schlüssel. Muss genau 32 Bytes lang sein.</param>
        /// <param name="IV">Der Initialisierungsvektor. Muss genau 16 Bytes lang sein.</param>
        /// <returns>Byte-Array von entschlüsselten Daten.</returns>
        private static byte[] DecryptRijndael(byte[] CipherData, byte[] Key, byte[] IV)
        {
            // Decryption runs the CryptoStream in write mode: ciphertext is pushed in and
            // plaintext collects in this memory stream.
            MemoryStream memoryStream = new MemoryStream();
            // Rijndael.Create uses the SymmetricAlgorithm defaults, CBC mode with PKCS7 padding
            // and a 128-bit block, so the 16-byte IV matches the block size and a 32-byte key
            // selects a 256-bit key.
            Rijndael rijndael = Rijndael.Create();

            rijndael.Key = Key;
            rijndael.IV = IV;

            CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateDecryptor(), CryptoStreamMode.Write);

            // The whole ciphertext is written in one call; its length must be a multiple of 16
            // bytes for the final block to decrypt.
            cryptoStream.Write(CipherData, 0, CipherData.Length);
            // Close flushes the final block and strips the padding; it has to come before ToArray
            // or the last block would be missing. A wrong key or damaged data usually surfaces
            // here as a padding error, which the public overloads catch.
            cryptoStream.Close();

            // MemoryStream.ToArray still works after the CryptoStream has closed the underlying
            // stream.
            return memoryStream.ToArray();
        }

        /// <summary>
        /// Verschlüsselt Daten mit Rijndael.
        /// </summary>
        /// <param name="PlainText">Die zu verschlüsselnden Daten.</param>
        /// <param name="Key">Der geheime Schlüssel. Muss genau 32 Bytes lang sein.</param>
        /// <param name="IV">Der Initialisierungsvektor. Muss genau 16 Bytes lang sein.</param>
        /// <returns>Byte-Array von verschlüsselten Daten.</returns>
        private static byte[] EncryptRijndael(byte[] PlainText, byte[] Key, byte[] IV)
        {
            // Encryption follows the same write-mode pattern: plaintext in, ciphertext collected
            // here.
            MemoryStream memoryStream = new MemoryStream();
            Rijndael rijndael = Rijndael.Create();

            rijndael.Key = Key;
            rijndael.IV = IV;

            CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateEncryptor(), CryptoStreamMode.Write);

            // With PKCS7 padding the output is rounded up to the next full 16-byte block: 10 input
            // bytes give 16 bytes, and 16 input bytes give 32 because a whole padding block is
            // added.
            cryptoStream.Write(PlainText, 0, PlainText.Length);
            // Close writes the padded final block; reading the stream before this would lose it.
            cryptoStream.Close();

            return memoryStream.ToArray();
        }

        /// <summary>
        /// Entfernt umschließende Textqualifizierer eines Feldes, sofern vorhanden.
        /// </summary>
        /// <param name="Field">Feld.</param>
        /// <param name="Qualifier">Qualifier.</param>
        /// <param name="IgnoreCase">IgnoreCase.</param>
        /// <returns>Feld ohne Qualifizierer.</returns>
        private static string UnqualifyField(string Field, string Qualifier, bool IgnoreCase)
        {
            // All four conditions must hold: a non-empty qualifier, a field at least twice the
            // qualifier's length so the opening and closing qualifier cannot overlap, and a match
            // at both start and end under the chosen case rule. With qualifier a double quote, a
            // quoted abc becomes abc, a lone quote (length 1) is returned unchanged and two quotes
            // become the empty string.
            if (!string.IsNullOrEmpty(Qualifier) && Field.Length >= Qualifier.Length * 2 && string.Compare(Field.Substring(0, Qualifier.Length), Qualifier, IgnoreCase) == 0 && string.Compare(Field.Substring(Field.Length - Qualifier.Length), Qualifier, IgnoreCase) == 0)
            {
                // Only one qualifier is removed from each end; doubled qualifiers inside the field
                // stay for the caller to collapse.
                Field = Field.Substring(Qualifier.Length, Field.Length - Qualifier.Length * 2);
            }

            return Field;
        }
        #endregion

        /// <summary>
        /// Convert01ObjectToBoolean
        /// </summary>
        /// <param name="Value">Value</param>
        /// <returns>bool</returns>
        public static bool Convert01ObjectToBoolean(object Value)
        {
            // Every 0 in the text becomes False and every 1 becomes True, then Convert.ToBoolean
            // parses the result: "1" gives true, "0" gives false, and "True"/"False" pass through
            // unchanged. Any other text, such as "10" which becomes "TrueFalse", makes
            // Convert.ToBoolean throw FormatException; a null Value throws before conversion.
            return System.Convert.ToBoolean(Value.ToString().Replace("0", "False").Replace("1", "True"));
        }

        /// <summary>
        /// Konvertiert Millimeter in DIPs.
        /// </summary>
        /// <param name="Millimeters">Millimeter.</param>
        /// <returns>DIPs.</returns>
        public static double ConvertMmToDip(double Millimeters)
        {
            // WPF device-independent units are 96 per inch and an inch is 25.4 mm, so 25.4 mm
            // gives 96 DIPs and 10 mm gives about 37.8.
            return Millimeters * 96.0 / 25.4f;
        }

        /// <summary>
        /// Konvertiert Punkte in Pixel bei 96 dpi.
        /// </summary>
        /// <param name="Points">Punkte.</param>
        /// <returns>Pixel.</returns>
        public static double ConvertPointToPixel(double Points)
        {
            // A point is 1/72 inch, so at 96 pixels per inch 12 pt gives 16 px and 72 pt gives 96
            // px.
            return Points * 96.0 / 72.0;
        }

        /// <summary>
        /// Decrypt RIJNDAEL
        /// </summary>
        /// <param name="CipherText">CipherText</param>
        /// <returns>string</returns>
        public static string DecryptRijndael(string CipherText)
        {
            try
            {
                // The input is the Base64 text produced by EncryptRijndael(string); non-Base64
                // input throws here and ends in the catch below.
                byte[] cipherData = System.Convert.FromBase64String(CipherText);
                // The password is the product name followed by the major version number, so a text
                // encrypted by one major version does not decrypt under another, and both
                // GetProductName and GetProductVersionMajor fall back to empty and 0 rather than
                // throwing.
                PasswordDeriveBytes passwordBytes = new PasswordDeriveBytes(GetProductName() + GetProductVersionMajor().ToString(), new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                // Successive GetBytes calls continue one derived byte stream, so the key (first 32
                // bytes) and IV (next 16) only match EncryptRijndael because both request them in
                // this same order and size.
                byte[] plainData = DecryptRijndael(cipherData, passwordBytes.GetBytes(32), passwordBytes.GetBytes(16));

                // Encoding.Unicode is UTF-16 little-endian, the same encoding EncryptRijndael uses
                // to turn the text into bytes.
                return Encoding.Unicode.GetString(plainData);
            }
            catch
            {
                // Any failure, whether invalid Base64, a wrong key or bad padding, returns the
                // input unchanged, so a value that was never encrypted comes back as is and
                // callers cannot tell it from a decrypted one.
                return CipherText;
            }
        }

        /// <summary>
        /// Decrypt RIJNDAEL
        /// </summary>
        /// <param name="CipherText">CipherText</param>
        /// <param name="Password">Password</param>
        /// <returns>string</returns>
        public static string DecryptRijndael(string CipherText, string Password)
        {
            try
            {
                byte[] cipherData = System.Convert.FromBase64String(CipherText);
                // Same steps as the parameterless overload, but the key and IV come from the
                // caller's password, which must equal the one passed to EncryptRijndael(string,
                // string).
                PasswordDeriveBytes passwordBytes = new PasswordDeriveBytes(Password, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                byte[] plainData = DecryptRijndael(cipherData, passwordBytes.GetBytes(32), passwordBytes.GetBytes(16));

                return Encoding.Unicode.GetString(plainData);
            }
            catch
            {
                // As above, failure returns the input text rather than throwing.
                return CipherText;
            }
        }

        /// <summary>
        /// Deserializes an Object
        /// </summary>
        /// <typeparam name="T">Type of the object</typeparam>
        /// <param name="ToDeserialize">XML text</param>
        /// <returns>Deserialized object</returns>
        public static T Deserialize<T>(this string ToDeserialize)
        {
            // Extension method on string; the serializer is built for the static type T, and
            // malformed XML or a root element that does not fit T makes Deserialize throw
            // InvalidOperationException, which is not caught here.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            StringReader textReader = new StringReader(ToDeserialize);

            return (T)xmlSerializer.Deserialize(textReader);
        }

        /// <summary>
        /// DoEvents
        /// </summary>
        public static void DoEvents()
        {
            // Invoke blocks until the empty delegate runs, and Background priority is below input
            // and render priority, so all pending higher-priority dispatcher work, such as layout
            // and repainting, is processed before this returns.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() => { }));
        }

        /// <summary>
        /// Verschlüsselt einen Text mit MD5 (unwiderruflich!)
        /// </summary>
        /// <param name="PlainText">PlailText</param>
        /// <returns>string</returns>
        public static string EncryptMD5(string PlainText)
        {
            // The text is hashed as UTF-16 bytes, so the same characters hashed as UTF-8 elsewhere
            // would give a different result.
            byte[] plainData = new UnicodeEncoding().GetBytes(PlainText);
            // MD5 is a one-way hash, so there is no matching decrypt method; a 16-byte digest
            // comes back.
            byte[] cipherData = new MD5CryptoServiceProvider().ComputeHash(plainData);

            // BitConverter.ToString writes uppercase hex pairs joined by hyphens, so the 16 bytes
            // become a 47-character string in the form XX-XX-….
            return BitConverter.ToString(cipherData);
        }

        /// <summary>
        /// Encrypt RIJNDAEL
        /// </summary>
        /// <param name="PlainText">PlainText</param>
        /// <returns>string</returns>
        public static string EncryptRijndael(string PlainText)
        {
            // Same encoding and key derivation as DecryptRijndael(string); changing either here
            // breaks decryption of every value stored before.
            byte[] plainData = Encoding.Unicode.GetBytes(PlainText);
            PasswordDeriveBytes passwordBytes = new PasswordDeriveBytes(GetProductName() + GetProductVersionMajor().ToString(), new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            byte[] cipherData = EncryptRijndael(plainData, passwordBytes.GetBytes(32), passwordBytes.GetBytes(16));

            // Base64 makes the binary ciphertext storable as text; its length grows with the
            // padded ciphertext, e.g. 16 bytes become 24 characters.
            return System.Convert.ToBase64String(cipherData);
        }

        /// <summary>
        /// Encrypt RIJNDAEL
        /// </summary>
        /// <param name="PlainText">PlainText</param>
        /// <param name="Password">Password</param>
        /// <returns>string</returns>
        public static string EncryptRijndael(string PlainText, string Password)
        {
            byte[] plainData = Encoding.Unicode.GetBytes(PlainText);
            // The key comes from the caller's password instead of the product name, so both sides
            // must use the same password.
            PasswordDeriveBytes passwordBytes = new PasswordDeriveBytes(Password, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            byte[] cipherData = EncryptRijndael(plainData, passwordBytes.GetBytes(32), passwordBytes.GetBytes(16));

            return System.Convert.ToBase64String(cipherData);
        }

        /// <summary>
        /// Encrypt SHA1
        /// </summary>
        /// <param name="PlainText">PlainText</param>
        /// <returns>string</returns>
        public static string EncryptSHA1(string PlainText)
        {
            // Hashes the UTF-16 bytes of the text; IsValidLicenseKey compares its output against
            // stored license keys.
            byte[] plainData = new UnicodeEncoding().GetBytes(PlainText);
            byte[] cipherData = new SHA1CryptoServiceProvider().ComputeHash(plainData);

            // A SHA-1 digest has 20 bytes, so the result is 59 characters: 40 uppercase hex digits
            // and 19 hyphens.
            return BitConverter.ToString(cipherData);
        }

        /// <summary>
        /// Gibt die formatierte Dateigröße zurück.
        /// </summary>
        /// <param name="FileSize">Dateigröße im Bytes.</param>
        /// <returns>Dateigröße.</returns>
        public static string FormatFileSize(long? FileSize)
        {
            // A null size yields the empty string, not "0".
            string result = string.Empty;

            if (FileSize.HasValue)
            {
                double value = FileSize.Value;
                // Suffixes and decimal places run in parallel by index: bytes and KB show no
                // decimals, MB one and GB two.
                string[] suffixes = { Resources.TextBytes, Resources.TextKBytes, Resources.TextMBytes, Resources.TextGBytes };
                int[] decimals = { 0, 0, 1, 2 };
                int indexSuffixe = 0;

                // Each pass divides by 1024 and moves to the next unit while the value is still at
                // least 1024; the bound Length - 1 caps it at three divisions, so sizes of a
                // terabyte or more are shown as large GB values.
                for (int i = 0; i < suffixes.Length - 1 && value >= 1024; i++)
                {
                    value = value / 1024;
                    indexSuffixe++;
                }

                // Example: 1,572,864 bytes gives 1536 KB, then 1.5 MB, printed with one decimal;
                // the N format also adds group separators and uses the current culture's decimal
                // sign.
                result = Math.Round(value, decimals[indexSuffixe]).ToString("N" + decimals[indexSuffixe]) + " " + suffixes[indexSuffixe];
            }

            return result;
        }

        /// <summary>
        /// GetAlternatingRowsBackColor
        /// </summary>
        /// <returns>Color</returns>
        public static Nullable<Color> GetAlternatingRowsBackColor()
        {
            Nullable<Color> result = null;

            // All three channels must be configured; the non-short-circuit & evaluates every
            // HasValue, and if any is missing the method returns null, meaning no custom colour.
            if (LocalConfiguration.AlternatingRowsBackgroundColorBlue.HasValue & LocalConfiguration.AlternatingRowsBackgroundColorGreen.HasValue & LocalConfiguration.AlternatingRowsBackgroundColorRed.HasValue)
            {
                // The byte casts keep only the low 8 bits, so channel values are expected in the
                // range 0 to 255.
                result = Color.FromRgb((byte)LocalConfiguration.AlternatingRowsBackgroundColorRed.Value, (byte)LocalConfiguration.AlternatingRowsBackgroundColorGreen.Value, (byte)LocalConfiguration.AlternatingRowsBackgroundColorBlue.Value);
            }

            return result;
        }

        /// <summary>
        /// GetApplicationDataPath
        /// </summary>
        /// <returns>string</returns>
        public static string GetApplicationDataPath()
        {
            string result;
            // The entry assembly supplies the version number that makes the data folder
            // version-specific.
            Assembly assembly = Assembly.GetEntryAssembly();

            // CommonApplicationData is the machine-wide data folder shared by all users, not a
            // per-user profile folder.
            result = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // Guarantees exactly one separator before the manufacturer folder whether or not the
            // system path already ends with a backslash.
            if (!result.EndsWith(@"\"))
            {
                result = result + @"\";
            }

            result = result + Resources.Manufacturer + @"\";
            result = result + Resources.ProductName + @"\";
            result = result + assembly.GetName().Version.Major.ToString() + ".";
            result = result + assembly.GetName().Version.Minor.ToString();

            return result;
        }

        /// <summary>
        /// GetApplicationDataPath
        /// </summary>
        /// <param name="Version">Version</param>
        /// <returns>string</returns>
        public static string GetApplicationDataPath(Version Version)
        {
            string result;

            // Builds the same path as the parameterless overload but for a given version, so a
            // caller can locate the folder of version 3.0 while running 3.1.
            result = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            if (!result.EndsWith(@"\"))
            {
                result = result + @"\";
            }

            result = result + Resources.Manufacturer + @"\";
            result = result + Resources.ProductName + @"\";
            result = result + Version.Major.ToString() + ".";
            result = result + Version.Minor.ToString();

            return result;
        }

        /// <summary>
        /// GetApplicationPath
        /// </summary>
        /// <returns>string</returns>
        public static string GetApplicationPath()
        {
            // Returns the directory of the entry executable, without a trailing separator.
            return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }

        /// <summary>
        /// Name der Spalte ohne Präfix des Datengitters (x:Name "dataGrid1_colMailID" ergibt "colMailID").
        /// </summary>
        /// <param name="Column">DataGridColumn</param>
        /// <returns>string</returns>
        public static string GetName(this DataGridColumn Column)
        {
            // DataGridOwner is a non-public property read by reflection; it is only set once the
            // column belongs to a grid.
            DataGrid dataGrid = (DataGrid)typeof(DataGridColumn).GetProperty("DataGridOwner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Column, null);
            // The grid must sit inside a Window; otherwise window is null and the next line
            // throws.
            Window window = Window.GetWindow(dataGrid);
            // Scans every instance field of the window's concrete type, including the fields
            // generated for x:Name elements, for one that refers to this exact column object.
            FieldInfo field = window.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(f => f.GetValue(window) == Column);

            // Drops everything up to and including the first underscore, so dataGrid1_colMailID
            // gives colMailID; a name with no underscore is returned whole because IndexOf gives
            // -1; no matching field gives the empty string.
            return field == null ? string.Empty : field.Name.Substring(field.Name.IndexOf('_') + 1);
        }

        /// <summary>
        /// GetColumnInfo
        /// </summary>
        /// <param name="DataGrid">DataGrid</param>
        /// <returns>List</returns>
        public static List<ColumnInfo> GetColumnInfo(DataGrid DataGrid)
        {
            List<ColumnInfo> result;

            result = new List<ColumnInfo>();

            // Columns are visited in collection order; the display order is kept separately in
            // DisplayIndex.
            foreach (DataGridColumn col in DataGrid.Columns)
            {
                ColumnInfo columnInfo;

                columnInfo = new ColumnInfo();
                columnInfo.Name = col.GetName();
                columnInfo.DisplayIndex = col.DisplayIndex;
                // Only Visible counts as visible; Hidden and Collapsed both become false.
                columnInfo.Visible = col.Visibility == Visibility.Visible;

                result.Add(columnInfo);
            }

            return result;
        }

        /// <summary>
        /// GetCommandLineArgs
        /// </summary>
        /// <param name="lowercaseKeys">lowercaseKeys</param>
        /// <returns>Dictionary</returns>
        public static Dictionary<string, string> GetCommandLineArgs(bool lowercaseKeys)
        {
            Dictionary<string, string> result;
            string[] args;
            int i;

            result = new Dictionary<string, string>();
            // Element 0 of GetCommandLineArgs is the program itself, which is why the loop starts
            // at 1.
            args = Environment.GetCommandLineArgs();

            for (i = 1; i < args.Length; ++i)
            {
                // Only arguments beginning with -- become keys; any other argument that does not
                // directly follow a key is ignored.
                if (args[i].StartsWith("--"))
                {
                    string key = args[i].Substring(2);

                    if (lowercaseKeys == true)
                    {
                        // ToLower uses the current culture, so keys that differ only in case
                        // collide when lowercasing is requested.
                        key = key.ToLower();
                    }

                    string value = String.Empty;

                    // The next argument becomes the value unless there is none or it is itself a
                    // key, in which case the value stays empty; a consumed value is skipped
                    // through ++i. Example: --db x --quiet gives db = x and quiet = empty.
                    if ((i < args.Length - 1) && (!args[i + 1].StartsWith("--")))
                    {
                        value = args[i + 1];
                        ++i;
                    }

                    // Dictionary.Add throws ArgumentException on a repeated key, so --a 1 --a 2
                    // makes the whole method throw.
                    result.Add(key, value);
                }
            }

            return result;
        }

        /// <summary>
        /// GetDefaultPrinterName
        /// </summary>
        /// <returns>string</returns>
        public static string GetDefaultPrinterName()
        {
            string result;
            System.Drawing.Printing.PrinterSettings printerSettings;

            result = string.Empty;

            // A fresh PrinterSettings is created for each installed printer to test
            // IsDefaultPrinter; the first default found ends the loop, and the result stays empty
            // when there is none.
            foreach (String printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                printerSettings = new System.Drawing.Printing.PrinterSettings();
                printerSettings.PrinterName = printer;

                if (printerSettings.IsDefaultPrinter)
                {
                    result = printer;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// GetInboxAccentColor
        /// </summary>
        /// <returns>Color</returns>
        public static Nullable<Color> GetInboxAccentColor()
        {
            Nullable<Color> result = null;

            // Same rule as the alternating row colour: all three channels must be set, otherwise
            // null is returned.
            if (LocalConfiguration.InboxAccentColorBlue.HasValue & LocalConfiguration.InboxAccentColorGreen.HasValue & LocalConfiguration.InboxAccentColorRed.HasValue)
            {
                result = Color.FromRgb((byte)LocalConfiguration.InboxAccentColorRed.Value, (byte)LocalConfiguration.InboxAccentColorGreen.Value, (byte)LocalConfiguration.InboxAccentColorBlue.Value);
            }

            return result;
        }

        /// <summary>
        /// GetInstalledPrinters
        /// </summary>
        /// <returns>ArrayList</returns>
        public static ArrayList GetInstalledPrinters()
        {
            ArrayList result;

            result = new ArrayList();

            // InstalledPrinters yields printer names as strings, copied into the list before
            // sorting.
            foreach (string printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                result.Add(printer);
            }

            // ArrayList.Sort uses the default comparer, which orders strings by the current
            // culture.
            result.Sort();

            return result;
        }

        /// <summary>
        /// GetMondayToFridayPastDate
        /// </summary>
        /// <param name="StartDate">StartDate</param>
        /// <param name="DateDifference">DateDifference</param>
        /// <returns>DateTime</returns>
        public static DateTime GetMondayToFridayPastDate(DateTime StartDate, int DateDifference)
        {
            // The time of day of StartDate is kept; only whole days are subtracted.
            DateTime result = StartDate;

            // The pass for i = 0 only moves a weekend start back to Friday; each later pass steps
            // one day back and skips weekends again, so the result lies DateDifference weekdays
            // before the normalized start. Example: Monday with 1 steps to Sunday, then past
            // Saturday, to Friday; Saturday with 0 gives Friday. A negative DateDifference skips
            // the loop and returns StartDate unchanged, even on a weekend.
            for (int i = 0; i <= DateDifference; i++)
            {
                if (i > 0)
                {
                    result = result.AddDays(-1);
                }

                while (result.DayOfWeek == DayOfWeek.Saturday || result.DayOfWeek == DayOfWeek.Sunday)
                {
                    result = result.AddDays(-1);
                }
            }

            return result;
        }

        /// <summary>
        /// GetMSJetDatabasePath
        /// </summary>
        /// <returns>string</returns>
        public static string GetMSJetDatabasePath()
        {
            String result = string.Empty;

            try
            {
                // Only an Access configuration is parsed; for any other database type the empty
                // string is returned.
                if (LocalConfiguration.DatabaseType == DatabaseType.MSAccess)
                {
                    string connectionString = SqlManager.UnmaskConnectionString(LocalConfiguration.SqlManagerConnectionString);

                    // Takes the text after Data Source=, matched case-insensitively, and then cuts
                    // it at the next semicolon; "Provider=X;Data Source=C:\db\a.mdb;Mode=Y" gives
                    // C:\db\a.mdb.
                    result = connectionString.Substring(connectionString.IndexOf("Data Source=", StringComparison.OrdinalIgnoreCase) + "Data Source=".Length);
                    result = result.Substring(0, result.IndexOf(";")).Trim();
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// GetMSJetDatabasePath
        /// </summary>
        /// <param name="ConnectionString">ConnectionString</param>
        /// <returns>string</returns>
        public static string GetMSJetDatabasePath(string ConnectionString)
        {
            String result = string.Empty;

            try
            {
                // Same parsing as the parameterless overload, but for a given connection string
                // and without checking the configured database type.
                string connectionString = SqlManager.UnmaskConnectionString(ConnectionString);

                result = connectionString.Substring(connectionString.IndexOf("Data Source=", StringComparison.OrdinalIgnoreCase) + "Data Source=".Length);
                result = result.Substring(0, result.IndexOf(";")).Trim();
            }
            catch { }

            return result;
        }

        /// <summary>
        /// GetMSSqlServerDatabaseName
        /// </summary>
        /// <returns>string</returns>
        public static string GetMSSqlServerDatabaseName()
        {
            string result;

            result = string.Empty;

            try
            {
                // Only a SQL Server configuration is parsed; for other types the result stays
                // empty.
                if (LocalConfiguration.DatabaseType == DatabaseType.MSSqlServer)
                {
                    string connectionString = SqlManager.UnmaskConnectionString(LocalConfiguration.SqlManagerConnectionString);

                    // Matches database= case-insensitively, so
                    // "Server=S;Database=Post;Trusted_Connection=Yes" gives Post; the value must
                    // be followed by a semicolon to be cut.
                    result = connectionString.Substring(connectionString.IndexOf("database=", StringComparison.OrdinalIgnoreCase) + "database=".Length);
                    result = result.Substring(0, result.IndexOf(";")).Trim();
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// GetOSProductName
        /// </summary>
        /// <returns>string</returns>
        public static string GetOSProductName()
        {
            string result;

            result = string.Empty;

            try
            {
                // OpenSubKey returns null when the key cannot be opened, which the next check
                // handles; a denied read throws and is swallowed below.
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");

                if (regKey != null)
                {
                    object productName = regKey.GetValue("ProductName");
                    object releaseID = regKey.GetValue("ReleaseId");

                    string valueProductName = productName != null ? productName.ToString() : string.Empty;
                    string valueReleaseId = releaseID != null ? releaseID.ToString() : string.Empty;

                    if (valueProductName != string.Empty)
                    {
                        // Prefixes Microsoft only when the registry name does not already start
                        // with it.
                        result = (valueProductName.StartsWith("Microsoft") ? string.Empty : "Microsoft ") + valueProductName;
                    }

                    if (valueReleaseId != string.Empty)
                    {
                        // ReleaseId is appended even when no product name was found, in which case
                        // the result begins with a space.
                        result = result + " Version " + valueReleaseId;
                    }
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// GetProductName
        /// </summary>
        /// <returns>string</returns>
        public static string GetProductName()
        {
            string result = string.Empty;

            try
            {
                // The cast of a missing attribute gives null and .Product then throws, which the
                // catch turns into the empty string; this value feeds the Rijndael key and the
                // license hash.
                result = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyProductAttribute), false)).Product;
            }
            catch { }

            return result;
        }

        /// <summary>
        /// GetProductVersion
        /// </summary>
        /// <returns>string</returns>
        public static string GetProductVersion()
        {
            string result = string.Empty;
            Assembly assembly = Assembly.GetEntryAssembly();

            try
            {
                // Version.ToString gives all four parts, major.minor.build.revision.
                result = assembly.GetName().Version.ToString();
            }
            catch { }

            return result;
        }

        /// <summary>
        /// GetProductVersionMajor
        /// </summary>
        /// <returns>int</returns>
        public static int GetProductVersionMajor()
        {
            int result = 0;
            Assembly assembly = Assembly.GetEntryAssembly();

            try
            {
                // Falls back to 0 when the entry assembly is unavailable; this number is part of
                // both the Rijndael key and the license hash.
                result = assembly.GetName().Version.Major;
            }
            catch { }

            return result;
        }

        /// <summary>
        /// GetSentAccentColor
        /// </summary>
        /// <returns>Color</returns>
        public static Nullable<Color> GetSentAccentColor()
        {
            Nullable<Color> result = null;

            // Same rule as the other accent colour: all three channels must be configured,
            // otherwise null.
            if (LocalConfiguration.SentAccentColorBlue.HasValue & LocalConfiguration.SentAccentColorGreen.HasValue & LocalConfiguration.SentAccentColorRed.HasValue)
            {
                result = Color.FromRgb((byte)LocalConfiguration.SentAccentColorRed.Value, (byte)LocalConfiguration.SentAccentColorGreen.Value, (byte)LocalConfiguration.SentAccentColorBlue.Value);
            }

            return result;
        }

        /// <summary>
        /// GetValidFileName
        /// </summary>
        /// <param name="Text">Text</param>
        /// <param name="ReplaceSpaces">ReplaceSpaces</param>
        /// <returns>string</returns>
        public static string GetValidFileName(string Text, bool ReplaceSpaces)
        {
            string result;

            result = string.Empty;

            // Null or empty input yields the empty string.
            if (!string.IsNullOrEmpty(Text))
            {
                result = Text;

                // Each character that Path.GetInvalidFileNameChars reports is replaced by an
                // underscore, so a/b:c becomes a_b_c; the length of the text stays the same.
                foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
                {
                    result = result.Replace(invalidFileNameChar, '_');
                }

                if (ReplaceSpaces)
                {
                    // With ReplaceSpaces, a b also becomes a_b.
                    result = result.Replace(' ', '_');
                }
            }

            return result;
        }

        /// <summary>
        /// GetVisibility
        /// </summary>
        /// <param name="Enabled">Enabled</param>
        /// <param name="Collapse">Collapse</param>
        /// <returns>Visibility</returns>
        public static Visibility GetVisibility(bool Enabled, bool Collapse)
        {
            // Enabled always gives Visible; when disabled, Collapsed removes the element from
            // layout while Hidden keeps its space.
            Visibility result = Visibility.Visible;

            if (!Enabled)
            {
                if (Collapse)
                {
                    result = Visibility.Collapsed;
                }
                else
                {
                    result = Visibility.Hidden;
                }
            }

            return result;
        }

        /// <summary>
        /// GetWindowTitle
        /// </summary>
        /// <returns>string</returns>
        public static string GetWindowTitle()
        {
            Assembly assembly = Assembly.GetEntryAssembly();

            // The base title is the resource text with major.minor, e.g. Title 3.1.
            string result = String.Format("{0} {1}.{2}", Resources.WindowTitle, assembly.GetName().Version.Major, assembly.GetName().Version.Minor);

            // The license check reads ApplicationInfo.LicenseLevel and
            // LocalConfiguration.LicenseKey and the suffix needs
            // GlobalConfiguration.DaysEvaluation, so it only runs once all three are initialized.
            if ((LocalConfiguration.IsInitialized) && (ApplicationInfo.IsInitialized) && (GlobalConfiguration.IsInitialized))
            {
                if (!Common.IsValidLicense(ApplicationInfo.LicenseLevel, LocalConfiguration.LicenseKey))
                {
                    // With DaysEvaluation set to 30 this appends (30-Tage-Testversion).
                    result = result + String.Format(" ({0}-Tage-Testversion)", GlobalConfiguration.DaysEvaluation);
                }
            }

            if (LocalConfiguration.IsInitialized)
            {
                // The Mandant suffix depends only on LocalConfiguration, so it can appear without
                // the license part.
                result = result + String.Format(" <Mandant: {0}>", LocalConfiguration.Title);
            }

            return result;
        }

        /// <summary>
        /// IsInRoleAdministrator
        /// </summary>
        /// <returns>bool</returns>
        public static bool IsInRoleAdministrator()
        {
            bool result = false;

            try
            {
                // WindowsPrincipal checks the token of the current process; under UAC an
                // administrator running without elevation is not reported as Administrator.
                WindowsPrincipal windowsPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

                if (windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    result = true;
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// IsInstanceableReportViewer
        /// </summary>
        /// <returns>bool</returns>
        public static bool IsInstanceableReportViewer()
        {
            bool result = false;

            try
            {
                // Constructs a ReportViewer only to test that it can be created; the instance is
                // discarded and any exception thrown inside the try gives false.
                new Microsoft.Reporting.WinForms.ReportViewer();
                result = true;
            }
            catch { }
            
            return result;
        }

        /// <summary>
        /// IsNaturalPerson
        /// </summary>
        /// <param name="Salutation">Anrede.</param>
        /// <returns>bool</returns>
        public static bool IsNaturalPerson(string Salutation)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(Salutation))
            {
                // The salutation is upper-cased with the current culture and searched for any of
                // five German words anywhere in the text, so Sehr geehrter Herr gives true while
                // Firma gives false.
                if (Salutation.ToUpper().Contains("DOKTOR") || Salutation.ToUpper().Contains("FAMILIE") || Salutation.ToUpper().Contains("FRAU") || Salutation.ToUpper().Contains("HERR") || Salutation.ToUpper().Contains("PROFESSOR"))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// IsOtherInstanceRunning
        /// </summary>
        /// <returns>bool</returns>
        public static bool IsOtherInstanceRunning()
        {
            Process currentProcess = Process.GetCurrentProcess();

            // Candidates share this process's name; a name alone could belong to another program,
            // hence the path check below.
            foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))
            {
                // Excludes the current process by Id and compares each match's executable path
                // with this assembly's location, after turning forward slashes into backslashes;
                // the first match returns true.
                if (process.Id != currentProcess.Id && process.MainModule.FileName == Assembly.GetExecutingAssembly().Location.Replace(@"/", "\\"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// IsValidLicense
        /// </summary>
        /// <param name="LicenseLevel">LicenseLevel</param>
        /// <param name="LicenseKey">LicenseKey</param>
        /// <returns>bool</returns>
        public static bool IsValidLicense(LicenseLevel LicenseLevel, string LicenseKey)
        {
            bool result = false;

            // The Corporate level is accepted without a key; every other level needs a key that
            // IsValidLicenseKey accepts.
            if ((LicenseLevel == LicenseLevel.Corporate) || (IsValidLicenseKey(LicenseLevel, LicenseKey)))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// IsValidLicenseKey
        /// </summary>
        /// <param name="LicenseLevel">LicenseLevel</param>
        /// <param name="LicenseKey">LicenseKey</param>
        /// <returns>bool</returns>
        public static bool IsValidLicenseKey(LicenseLevel LicenseLevel, string LicenseKey)
        {
            bool result = false;

            try
            {
                // The expected key is EncryptSHA1 of the upper-cased concatenation of product
                // name, major version, the numeric license level, machine name and
                // LocalConfiguration.Title. It is compared case-sensitively in the hyphenated hex
                // form, so renaming the machine or the Mandant title, or a new major version,
                // makes an existing key invalid.
                if (Common.EncryptSHA1(string.Format("{0}{1}{2}{3}{4}", Common.GetProductName(), Common.GetProductVersionMajor(), Convert.ToInt16(LicenseLevel), Environment.MachineName, LocalConfiguration.Title).ToUpper()) == LicenseKey)
                {
                    result = true;
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// IsValidPath
        /// </summary>
        /// <param name="Path">Path</param>
        /// <returns>bool</returns>
        public static bool IsValidPath(string Path)
        {
            bool result = true;

            try
            {
                // Reading the directory's access control throws for an empty or malformed path, a
                // missing path or denied access; any of these makes the result false.
                System.IO.Directory.GetAccessControl(Path);
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// IsValidPrinter
        /// </summary>
        /// <param name="PrinterName">PrinterName</param>
        /// <returns>bool</returns>
        public static bool IsValidPrinter(string PrinterName)
        {
            bool result = false;

            try
            {
                System.Drawing.Printing.PrinterSettings printerSettings;

                printerSettings = new System.Drawing.Printing.PrinterSettings();
                // Setting PrinterName makes IsValid report whether that name refers to an
                // installed printer.
                printerSettings.PrinterName = PrinterName;

                result = printerSettings.IsValid;
            }
            catch { }

            return result;
        }

        /// <summary>
        /// MSJetBackupDatabase
        /// </summary>
        /// <param name="AlternativePath">AlternativePath</param>
        /// <param name="FileName">FileName</param>
        /// <returns>ReturnValue</returns>
        public static ReturnValue MSJetBackupDatabase(string AlternativePath, string FileName)
        {
            ReturnValue result = ReturnValue.NoError;

            try
            {
                string destinationPath;

                // The source is the configured Access file; for a non-Access configuration the
                // path is empty and FileInfo throws, which ends in UndefinedError.
                System.IO.FileInfo source = new System.IO.FileInfo(Common.GetMSJetDatabasePath());

                if (!string.IsNullOrEmpty(AlternativePath))
                {
                    destinationPath = AlternativePath;
                }
                else
                {
                    // Without an alternative path the backup is placed next to the database file.
                    destinationPath = source.DirectoryName;
                }

                // overwrite false makes an existing backup file of the same name fail with an
                // IOException, reported as UndefinedError.
                source.CopyTo(System.IO.Path.Combine(destinationPath, FileName), false);
            }
            catch
            {
                result = ReturnValue.UndefinedError;
            }

            return result;
        }

        /// <summary>
        /// MSJetChangeDatabasePassword
        /// </summary>
        /// <param name="ConnectionString">ConnectionString</param>
        /// <param name="CurrentPassword">CurrentPassword</param>
        /// <param name="NewPassword">NewPassword</param>
        /// <returns>ReturnValue</returns>
        public static ReturnValue MSJetChangeDatabasePassword(string ConnectionString, string CurrentPassword, string NewPassword)
        {
            ReturnValue result = ReturnValue.NoError;
            // The connection string is taken to end with a semicolon so the appended key stays
            // separate; exclusive share mode is required by Jet for changing the database
            // password.
            SqlManager sqlManager = new SqlManager(Provider.OleDb, SqlManager.UnmaskConnectionString(ConnectionString) + "Mode=Share Exclusive;");
            DbConnection conn = sqlManager.GetNewConnection();

            try
            {
                string query;

                conn.Open();

                // Jet's syntax puts the new password first and the current one second, each in
                // backticks.
                query = "ALTER DATABASE PASSWORD `" + NewPassword + "` `" + CurrentPassword + "`";
                sqlManager.GetNewCommand(query, conn).ExecuteNonQuery();

                // The connection is closed both here and in the catch, so it is released on
                // success and failure alike.
                sqlManager.CloseConnection(ref conn);
            }
            catch
            {
                result = ReturnValue.UndefinedError;

                if (conn != null)
                {
                    sqlManager.CloseConnection(ref conn);
                }
            }

            return result;
        }

        /// <summary>
        /// MSJetConnectionStringSetDatabasePassword
        /// </summary>
        /// <param name="ConnectionString">ConnectionString</param>
        /// <param name="DatabasePassword">DatabasePassword</param>
        /// <returns>string</returns>
        public static string MSJetConnectionStringSetDatabasePassword(string ConnectionString, string DatabasePassword)
        {
            string result = string.Empty;
            string password = DatabasePassword;

            // Only the first 20 characters of the password are kept.
            if (password.Length > 20)
            {
                password = password.Substring(0, 20);
            }

            try
            {
                // The lookup is case-sensitive; when the key exists, it and everything after it
                // are dropped before the new key is appended, so "A=1;Jet OLEDB:Database
                // Password=old;B=2;" becomes "A=1;Jet OLEDB:Database Password=new;".
                if (ConnectionString.IndexOf("Jet OLEDB:Database Password=") >= 0)
                {
                    result = ConnectionString.Substring(0, ConnectionString.IndexOf("Jet OLEDB:Database Password="));
                }
                else
                {
                    // Without an existing key the new one is appended as is, so the input should
                    // end with a semicolon.
                    result = ConnectionString;
                }

                result = result + "Jet OLEDB:Database Password=" + password + ";";
            }
            catch { }

            return result;
        }

        /// <summary>
        /// MSJetCreateView
        /// </summary>
        /// <param name="commandText">commandText</param>
        /// <returns>ReturnValue</returns>
        public static ReturnValue MSJetCreateView(string commandText)
        {
            ReturnValue result = ReturnValue.NoError;

            ADODB.Connection adoCon = new ADODB.Connection();

            try
            {
                string viewName;
                string querySql;

                int indexStart;
                int indexEnd;

                // The view name lies between CREATE VIEW and the first whole word AS after it,
                // both matched case-insensitively.
                indexStart = commandText.IndexOf("CREATE VIEW", StringComparison.OrdinalIgnoreCase) + "CREATE VIEW".Length;
                indexEnd = new Regex(@"\bAS\b", RegexOptions.IgnoreCase).Match(commandText, indexStart).Index;
                // Brackets are removed from the name, so "CREATE VIEW [vMail] AS SELECT * FROM
                // Mail" gives vMail.
                viewName = commandText.Substring(indexStart, indexEnd - indexStart).Replace("[", string.Empty).Replace("]", string.Empty).Trim();

                // The query text is everything after that AS, here SELECT * FROM Mail.
                indexStart = indexEnd + "AS".Length;
                querySql = commandText.Substring(indexStart).Trim();

                // A separate ADODB connection on the default connection string is used because the
                // view is created through the ADOX catalog rather than executed as a command.
                adoCon.Open(SqlManager.GetDefaultConnectionString(), "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);

                ADODB.Command adoCmd = new ADODB.Command();
                adoCmd.CommandText = querySql;

                ADOX.Catalog adoCat = new ADOX.Catalog();
                adoCat.ActiveConnection = adoCon;
                // Views.Append stores the command's text as a named view in the Jet catalog.
                adoCat.Views.Append(viewName, adoCmd);
                // The catalog is detached before the connection it uses is closed.
                adoCat.ActiveConnection = null;

                adoCmd = null;
                adoCon.Close();
            }
            catch
            {
                result = ReturnValue.UndefinedError;

                // The connection is closed only if Open succeeded, since the failure may have
                // happened before or during Open.
                if (adoCon.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    adoCon.Close();
                }
            }

            adoCon = null;

            return result;
        }

        /// <summary>
        /// MSJetExecuteScript
        /// </summary>
        /// <param name="Path">Path</param>
        /// <returns>ReturnValue</returns>
        public static ReturnValue MSJetExecuteScript(string Path)
        {
            ReturnValue result = ReturnValue.NoError;
            SqlManager sqlManager = new SqlManager();
            DbConnection conn = sqlManager.GetNewConnection();

            try
            {
                string[] queries;
                string sqlScript = System.IO.File.ReadAllText(Path);

                // Adds a final CRLF so the last statement ends with ";\r\n" like the others and
                // gets split the same way.
                if (!sqlScript.EndsWith("\r\n"))
                {
                    sqlScript = sqlScript + "\r\n";
                }

                // Statements are split only where a semicolon is directly followed by CRLF, and
                // the separator is removed: "A;\r\nB;" becomes A and B.
                queries = sqlScript.Split(new string[] { ";\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                conn.Open();

                foreach (string commandText in queries)
                {
                    // Chunks containing CREATE VIEW go through MSJetCreateView, which opens its
                    // own ADODB connection.
                    if (commandText.IndexOf("CREATE VIEW", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        if (MSJetCreateView(commandText) != ReturnValue.NoError)
                        {
                            // Throwing jumps to the catch, so the first failing statement stops
                            // the script while earlier statements stay applied; no transaction
                            // wraps them.
                            throw new Exception();
                        }
                    }
                    else
                    {
                        // Every other statement runs trimmed, one after another on the same open
                        // connection.
                        sqlManager.GetNewCommand(commandText.Trim(), conn).ExecuteNonQuery();
                    }
                }

                sqlManager.CloseConnection(ref conn);
            }
            catch
            {
                result = ReturnValue.UndefinedError;

                if (conn != null)
                {
                    sqlManager.CloseConnection(ref conn);
                }
            }

            return result;
        }

        /// <summary>
        /// MSJetRestoreDatabase
        /// </summary>
        /// <param name="AlternativePath">AlternativePath</param>
        /// <param name="FileName">FileName</param>
        /// <returns>ReturnValue</returns>
        public static ReturnValue MSJetRestoreDatabase(string AlternativePath, string FileName)
        {
            ReturnValue result = ReturnValue.NoError;

            try
            {
                bool exists;
                string sourcePath;

                System.IO.FileInfo destination = new System.IO.FileInfo(Common.GetMSJetDatabasePath());
                exists = destination.Exists;

                if (!string.IsNullOrEmpty(AlternativePath))
                {
                    sourcePath = AlternativePath;
                }
                else
                {
                    sourcePath = destination.DirectoryName;
                }

                System.IO.FileInfo source = new System.IO.FileInfo(System.IO.Path.Combine(sourcePath, FileName));
                source.CopyTo(Common.GetMSJetDatabasePath(), true);

                if (!exists)
                {
                    try
                    {
                        NTAccount acc = new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)) as NTAccount;
                        AddSecurity(destination.FullName, acc.ToString(), FileSystemRights.FullControl, AccessControlType.Allow);
                    }
                    catch { }
                }
            }
            catch
            {
                result = ReturnValue.UndefinedError;
            }

            return result;
        }

        /// <summary>
        /// MSSqlServerBackupDatabase
        /// </summary>
        /// <param name="FileName">FileName</param>
        /// <param name="Description">Description</param>
        /// <returns>ReturnValue</returns>
        public static ReturnValue MSSqlServerBackupDatabase(string FileName, string Description)
        {
            ReturnValue result = ReturnValue.NoError;
            SqlManager sqlManager = new SqlManager();
            DbConnection conn = sqlManager.GetNewConnection();

            try
            {
                string query;
                List<CommandParameter> parameters = new List<CommandParameter>();

                // BACKUP DATABASE accepts variables for both the database name and the disk path,
                // so all three values are passed as parameters; the disk path is resolved on the
                // database server.
                query = @"BACKUP DATABASE @PARAM01 TO DISK = @PARAM02 WITH DESCRIPTION = @PARAM03";
                // The database name comes from the configured connection string and is empty when
                // SQL Server is not configured.
                parameters.Add(new CommandParameter("@PARAM01", DbType.String, Common.GetMSSqlServerDatabaseName()));
                parameters.Add(new CommandParameter("@PARAM02", DbType.String, FileName));
                parameters.Add(new CommandParameter("@PARAM03", DbType.String, Description));

                conn.Open();
                sqlManager.GetNewCommand(query, parameters, conn).ExecuteNonQuery();
                sqlManager.CloseConnection(ref conn);
            }
            catch
            {
                result = ReturnValue.UndefinedError;

                if (conn != null)
                {
                    sqlManager.CloseConnection(ref conn);
                }
            }

            return result;
        }

        /// <summary>
        /// MSSqlServerExecuteScript
        /// </summary>
        /// <param name="Path">Path</param>
        /// <returns>ReturnValue</returns>
        public static ReturnValue MSSqlServerExecuteScript(string Path)
        {
            ReturnValue result = ReturnValue.NoError;
            SqlManager sqlManager = new SqlManager();
            DbConnection conn = sqlManager.GetNewConnection();

            try
            {
                // Splits the script into batches at a line break followed by go, Go or GO; the
                // separator is removed and the rest of the GO line stays at the start of the next
                // batch, where Trim removes surrounding white space.
                string[] queries = System.IO.File.ReadAllText(Path).Split(new string[] { "\r\ngo", "\r\nGo", "\r\nGO" }, StringSplitOptions.RemoveEmptyEntries);

                conn.Open();

                foreach (string commandText in queries)
                {
                    // Batches run in order on one connection; the first failure stops the loop,
                    // and batches that already ran stay applied.
                    sqlManager.GetNewCommand(commandText.Trim(), conn).ExecuteNonQuery();
                }

                sqlManager.CloseConnection(ref conn);
            }
            catch
            {
                result = ReturnValue.UndefinedError;

                if (conn != null)
                {
                    sqlManager.CloseConnection(ref conn);
                }
            }

            return result;
        }

        /// <summary>
        /// MSSqlServerRestoreDatabase
        /// </summary>
        /// <param name="AlternativePath">AlternativePath</param>
        /// <param name="FileName">FileName</param>
        /// <returns>ReturnValue</returns>
        public static ReturnValue MSSqlServerRestoreDatabase(string AlternativePath, string FileName)
        {
            ReturnValue result = ReturnValue.NoError;
            SqlManager sqlManager = new SqlManager();
            DbConnection conn = sqlManager.GetNewConnection();

            try
            {
                string queryUseMaster;
                string querySingleUser;
                string queryRestore;
                string queryMultiUser;
                List<CommandParameter> parametersSingleUser;
                List<CommandParameter> parametersRestore;
                List<CommandParameter> parametersMultiUser;

                // Switching to master first means this connection is no longer using the database
                // that is about to be replaced.
                queryUseMaster = @"USE [master]";

                // ALTER DATABASE does not take a variable for the name, so the statement is built
                // as dynamic SQL with QUOTENAME; SINGLE_USER WITH ROLLBACK IMMEDIATE disconnects
                // other sessions and rolls back their open transactions so the restore can get
                // exclusive access.
                querySingleUser = @"DECLARE @sql nvarchar(4000); SET @sql = N'ALTER DATABASE ' + QUOTENAME(@PARAM01) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE'; EXEC(@sql)";

                parametersSingleUser = new List<CommandParameter>();
                parametersSingleUser.Add(new CommandParameter("@PARAM01", DbType.String, Common.GetMSSqlServerDatabaseName()));

                // WITH REPLACE lets the backup overwrite the existing database of that name.
                queryRestore = @"RESTORE DATABASE @PARAM01 FROM DISK = @PARAM02 WITH REPLACE";

                parametersRestore = new List<CommandParameter>();
                parametersRestore.Add(new CommandParameter("@PARAM01", DbType.String, Common.GetMSSqlServerDatabaseName()));

                if (!string.IsNullOrEmpty(AlternativePath))
                {
                    // With an alternative path the file name is combined with it; otherwise
                    // FileName is passed as given and resolved by the server.
                    parametersRestore.Add(new CommandParameter("@PARAM02", DbType.String, System.IO.Path.Combine(AlternativePath, FileName)));
                }
                else
                {
                    parametersRestore.Add(new CommandParameter("@PARAM02", DbType.String, FileName));
                }

                // Returns the database to multi-user mode after the restore.
                queryMultiUser = @"DECLARE @sql nvarchar(4000); SET @sql = N'ALTER DATABASE ' + QUOTENAME(@PARAM01) + N' SET MULTI_USER'; EXEC(@sql)";

                parametersMultiUser = new List<CommandParameter>();
                parametersMultiUser.Add(new CommandParameter("@PARAM01", DbType.String, Common.GetMSSqlServerDatabaseName()));

                conn.Open();

                // The four steps must run in this order on the same connection: leave the
                // database, take exclusive access, restore, reopen for all users.
                sqlManager.GetNewCommand(queryUseMaster, conn).ExecuteNonQuery();
                sqlManager.GetNewCommand(querySingleUser, parametersSingleUser, conn).ExecuteNonQuery();
                sqlManager.GetNewCommand(queryRestore, parametersRestore, conn).ExecuteNonQuery();
                sqlManager.GetNewCommand(queryMultiUser, parametersMultiUser, conn).ExecuteNonQuery();

                sqlManager.CloseConnection(ref conn);
            }
            catch
            {
                result = ReturnValue.UndefinedError;

                if (conn != null)
                {
                    sqlManager.CloseConnection(ref conn);
                }
            }

            return result;
        }

        /// <summary>
        /// Restart
        /// </summary>
        public static void Restart()
        {
            // Skip(1) drops the program path, and the remaining arguments are joined with single
            // spaces for the new process.
            string args = string.Join(" ", Environment.GetCommandLineArgs().Skip(1).ToArray());

            // The new instance is started before the current application shuts down.
            Process.Start(Application.ResourceAssembly.Location, args);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// RoundUp
        /// </summary>
        /// <param name="Value">Value</param>
        /// <returns>int</returns>
        public static int RoundUp(double Value)
        {
            // Math.Ceiling rounds toward positive infinity, so 2.1 gives 3 and -2.1 gives -2;
            // values outside the int range make Convert.ToInt32 throw OverflowException.
            return System.Convert.ToInt32(Math.Ceiling(Value));
        }

        /// <summary>
        /// Serializes an Object
        /// </summary>
        /// <typeparam name="T">Type of the object</typeparam>
        /// <param name="ToSerialize">Object to serialize</param>
        /// <returns>XML text</returns>
        public static string Serialize<T>(this T ToSerialize)
        {
            // The serializer is built for the static type T, not the object's runtime type.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            StringWriter textWriter = new StringWriter();

            // StringWriter reports UTF-16, so the XML declaration names utf-16 as its encoding.
            xmlSerializer.Serialize(textWriter, ToSerialize);

            return textWriter.ToString();
        }

        /// <summary>
        /// SetColumnInfo
        /// </summary>
        /// <param name="DataGrid">DataGrid</param>
        /// <param name="ColumnInfos">List</param>
        public static void SetColumnInfo(DataGrid DataGrid, List<ColumnInfo> ColumnInfos)
        {
            // Sorts the caller's list in place. Assigning DisplayIndex moves a column and shifts
            // the columns between its old and new place, so placing columns from the lowest index
            // upward keeps those already placed where they were, given saved indexes 0 to n-1.
            ColumnInfos.Sort((c1, c2) => c1.DisplayIndex - c2.DisplayIndex);

            foreach (ColumnInfo columnInfo in ColumnInfos)
            {
                // Matches by GetName; saved entries with no matching column are skipped, and an
                // empty name matches the first column without a window field.
                DataGridColumn col = DataGrid.Columns.FirstOrDefault(c => c.GetName() == columnInfo.Name);

                if (col != null)
                {
                    col.DisplayIndex = columnInfo.DisplayIndex;
                    // A saved false becomes Hidden, so the column keeps its layout space.
                    col.Visibility = columnInfo.Visible ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// SplitDelimitedRow
        /// </summary>
        /// <param name="RowValue">RowValue</param>
        /// <param name="Delimiter">Delimiter</param>
        /// <param name="Qualifier">Qualifier</param>
        /// <param name="IgnoreCase">IgnoreCase</param>
        /// <returns>string[]</returns>
        public static string[] SplitDelimitedRow(string RowValue, string Delimiter, string Qualifier, bool IgnoreCase)
        {
            ArrayList result;
            string[] arrayResult;
            bool IsQualifier;

            int i;
            int n;

            result = new ArrayList();

            n = 0;
            IsQualifier = false;

            // Walks the row once, toggling the inside-qualifier state at each qualifier and ending
            // a field at each delimiter met outside qualifiers; n marks where the current field
            // starts.
            for (i = 0; i < RowValue.Length - 1; i++)
            {
                if (!string.IsNullOrEmpty(Qualifier) & string.Compare(RowValue.Substring(i, Qualifier.Length), Qualifier, IgnoreCase) == 0)
                {
                    // A doubled qualifier toggles twice and leaves the state unchanged, so an
                    // escaped qualifier inside a quoted field does not end the quoting.
                    IsQualifier = !IsQualifier;
                }
                else
                {
                    if (IsQualifier == false & !string.IsNullOrEmpty(Delimiter) & string.Compare(RowValue.Substring(i, Delimiter.Length), Delimiter, IgnoreCase) == 0)
                    {
                        // Example with delimiter ; and qualifier ": the row a;"b;c";d gives a,
                        // then "b;c" once the second ; is reached, which UnqualifyField turns into
                        // b;c; the inner ; was skipped because it lay inside qualifiers.
                        string field = UnqualifyField(RowValue.Substring(n, i - n), Qualifier, IgnoreCase);

                        if (!string.IsNullOrEmpty(Qualifier))
                        {
                            // Collapses doubled qualifiers to one, so a field "x""y" comes back as
                            // x"y.
                            field = field.Replace(Qualifier + Qualifier, Qualifier);
                        }

                        result.Add(field);
                        // The next field starts one character after the delimiter.
                        n = i + 1;
                    }
                }
            }

            // Text after the last delimiter becomes the final field, so d completes the example as
            // a, b;c, d.
            if (n < RowValue.Length)
            {
                string field = UnqualifyField(RowValue.Substring(n), Qualifier, IgnoreCase);

                // The last field gets the same unquoting and doubled-qualifier collapse as the
                // others.
                field = field.Replace(Qualifier + Qualifier, Qualifier);
                result.Add(field);
            }

            // The ArrayList is copied into a string array of the same count for the return value.
            arrayResult = new string[result.Count];
            result.CopyTo(arrayResult);

            return arrayResult;
        }
    }
    #endregion
}
