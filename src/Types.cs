namespace Postbook {
    using System;
    
    
    /// <summary>
    /// An enum representing the input mode of a value field.
    /// </summary>
    [System.ComponentModel.TypeConverterAttribute(typeof(EnumDescriptionTypeConverter))]
    public enum InputMode : short {
        
        /// <summary>
        /// Textbox
        /// </summary>
        [System.ComponentModel.Description("Textbox")]
        TextBox = 1,
        
        /// <summary>
        /// Auswahlbox
        /// </summary>
        [System.ComponentModel.Description("Auswahlbox")]
        DropDownList = 2,
    }
    
    public enum MailItemAssignmentMode : short {
        
        /// <summary>
        /// Person
        /// </summary>
        Person = 1,
        
        /// <summary>
        /// Abteilung
        /// </summary>
        Department = 2,
    }
    
    public enum ReturnValue : short {
        
        /// <summary>
        /// No error occurred.
        /// </summary>
        NoError = 0,
        
        UndefinedError = -1,
        
        NoRowsFound = 1,
        
        MoreThanOneSenderFound = 2,
        
        UnexpectedError = 10800,
        
        UserLoginFailed = 10802,
        
        RequiredFieldEmpty = 10808,
        
        InputNotValid = 10812,
        
        ProcessingDenied = 10813,
        
        RecordNotUnique = 10814,
        
        InputOrSelectionNotValid = 10817,
    }
    
    public enum Status : short {
        Online = 1,
        Offline = 2,
        Archived = 3,
        Deleted = 4,
    }
    
    public enum WindowAddressMode {
        
        /// <summary>
        /// Hinzufügen
        /// </summary>
        Add = 0,
        
        /// <summary>
        /// Bearbeiten
        /// </summary>
        Edit = 1,
    }
    
    public enum WindowCategoryMode {
        
        /// <summary>
        /// Hinzufügen
        /// </summary>
        Add = 0,
        
        /// <summary>
        /// Bearbeiten
        /// </summary>
        Edit = 1,
    }

    public enum WindowDepartmentMode {

        /// <summary>
        /// Hinzufügen
        /// </summary>
        Add = 0,
        
        /// <summary>
        /// Bearbeiten
        /// </summary>
        Edit = 1,
    }
    
    public enum WindowMailItemMode {
        
        /// <summary>
        /// Unbekannter Modus
        /// </summary>
        Undefined = 0,
        
        /// <summary>
        /// Posteingang – Korrespondenzverweis hinzufügen
        /// </summary>
        InboxAddCorresponding = 1,
        
        InboxAddDuplicate = 2,
        
        /// <summary>
        /// Posteingang – Regulären Posteingang hinzufügen
        /// </summary>
        InboxAddNormal = 3,
        
        /// <summary>
        /// Posteingang – Bearbeiten
        /// </summary>
        InboxEdit = 4,
        
        /// <summary>
        /// Postausgang – Korrespondenzverweis hinzufügen
        /// </summary>
        SentAddCorresponding = 5,
        
        SentAddDuplicate = 6,
        
        /// <summary>
        /// Postausgang – Regulären Postausgang hinzufügen
        /// </summary>
        SentAddNormal = 7,
        
        SentAddPreset = 8,
        
        /// <summary>
        /// Postausgang – Bearbeiten
        /// </summary>
        SentEdit = 9,
    }
    
    public enum WindowMailListMode : short {
        
        /// <summary>
        /// Unbekannter Modus
        /// </summary>
        Undefined = 0,
        
        /// <summary>
        /// Posteingang
        /// </summary>
        Inbox = 1,
        
        /// <summary>
        /// Postausgang
        /// </summary>
        Sent = 2,
    }
    
    public enum WindowMailNoteMode {
        
        /// <summary>
        /// Hinzufügen
        /// </summary>
        Add = 0,
        
        /// <summary>
        /// Bearbeiten
        /// </summary>
        Edit = 1,
    }
    
    public enum WindowMailRedirectionMode {
        
        /// <summary>
        /// Unbekannter Modus
        /// </summary>
        Undefined = 0,
        
        /// <summary>
        /// Posteingang
        /// </summary>
        RedirectInbox = 1,
        
        /// <summary>
        /// Postausgang
        /// </summary>
        RedirectSent = 2,
    }
    
    public enum WindowMediumMode {
        
        /// <summary>
        /// Hinzufügen
        /// </summary>
        Add = 0,
        
        /// <summary>
        /// Bearbeiten
        /// </summary>
        Edit = 1,
    }
    
    public enum WindowPersonMode {

        /// <summary>
        /// Hinzufügen
        /// </summary>
        Add = 0,
        
        /// <summary>
        /// Bearbeiten
        /// </summary>
        Edit = 1,
    }
    
    public enum WindowPostageCashChargeMode {

        /// <summary>
        /// Hinzufügen
        /// </summary>
        Add = 0,
        
        /// <summary>
        /// Bearbeiten
        /// </summary>
        Edit = 1,
    }
    
    public enum WindowPostageMode {

        /// <summary>
        /// Hinzufügen
        /// </summary>
        Add = 0,
        
        /// <summary>
        /// Bearbeiten
        /// </summary>
        Edit = 1,
    }
    
    public enum WindowPresetSubjectMode {
        
        /// <summary>
        /// Hinzufügen
        /// </summary>
        Add = 0,
        
        /// <summary>
        /// Bearbeiten
        /// </summary>
        Edit = 1,
    }
    
    public enum WindowPresetValueMode {
        
        /// <summary>
        /// Hinzufügen
        /// </summary>
        Add = 0,
        
        /// <summary>
        /// Bearbeiten
        /// </summary>
        Edit = 1,
    }
    
    public enum WindowSettingsMode {
        
        /// <summary>
        /// Alle Einstellungsseiten anzeigen
        /// </summary>
        All = 0,
        
        /// <summary>
        /// Nur lokale Einstellungsseiten anzeigen
        /// </summary>
        LocalSettings = 1,
        
        /// <summary>
        /// Nur globale Einstellungsseiten anzeigen
        /// </summary>
        GlobalSettings = 2,
        
        /// <summary>
        /// Nur Eigenschaftenseite der globalen Einstellungsseiten anzeigen
        /// </summary>
        GlobalSettingsProperty = 3,
        
        /// <summary>
        /// Nur Anredeseite der globalen Einstellungsseiten anzeigen
        /// </summary>
        GlobalSettingsTitle = 4,
        
        /// <summary>
        /// Nur Zusatzangabenseite der globalen Einstellungsseiten anzeigen
        /// </summary>
        GlobalSettingsAdditionalResource = 5,
        
        /// <summary>
        /// Nur Lizenzschlüsselseite anzeigen
        /// </summary>
        LicenseKey = 6,
    }
}

namespace Postbook.Configuration {
    using System;
    
    
    /// <summary>
    /// An enum representing the database type setting values.
    /// </summary>
    public enum DatabaseType : short {
        
        /// <summary>
        /// Undefined database type.
        /// </summary>
        Undefined = 0,
        
        /// <summary>
        /// MS Access database type.
        /// </summary>
        MSAccess = 1,
        
        /// <summary>
        /// MS SQL Server database type.
        /// </summary>
        MSSqlServer = 2,
    }
    
    /// <summary>
    /// An enum representing the license level.
    /// </summary>
    [System.ComponentModel.TypeConverterAttribute(typeof(EnumDescriptionTypeConverter))]
    public enum LicenseLevel : short {
        
        [System.ComponentModel.Description("Undefiniert")]
        Undefined = 0,
        
        [System.ComponentModel.Description("Starter")]
        Starter = 1,
        
        [System.ComponentModel.Description("Standard")]
        Standard = 2,
        
        [System.ComponentModel.Description("Premium")]
        Premium = 3,
        
        [System.ComponentModel.Description("Corporate")]
        Corporate = 4,
        
        [System.ComponentModel.Description("Subscription")]
        Subscription = 5,
    }
}

namespace Postbook.Data {
    using System;
    
    
    /// <summary>
    /// An enum representing the data provider.
    /// </summary>
    public enum Provider {
        Undefined = 0,
        Odbc = 1,
        OleDb = 2,
        SqlClient = 3,
    }
}

namespace Postbook.Definitions {
    using System;
    
    
    public enum Mode : short {
        
        /// <summary>
        /// Posteingang
        /// </summary>
        [System.ComponentModel.Description("Posteingang")]
        Inbox = 1,
        
        /// <summary>
        /// Postausgang
        /// </summary>
        [System.ComponentModel.Description("Postausgang")]
        Sent = 2,
    }
    
    [System.ComponentModel.TypeConverterAttribute(typeof(EnumDescriptionTypeConverter))]
    public enum Internal : short {
        
        /// <summary>
        /// Externe
        /// </summary>
        [System.ComponentModel.Description("extern")]
        External = 0,
        
        /// <summary>
        /// Interne
        /// </summary>
        [System.ComponentModel.Description("intern")]
        Internal = 1,
    }
    
    public enum UserMode : short {
        
        /// <summary>
        /// Postbote
        /// </summary>
        Postman = 1,
        
        /// <summary>
        /// Empfänger oder Absender
        /// </summary>
        RecipientSender = 2,
        
        /// <summary>
        /// Kopieempfänger
        /// </summary>
        CopyRecipient = 3,
        
        /// <summary>
        /// Umleiter
        /// </summary>
        Redirector = 4,
        
        /// <summary>
        /// Erweiterte Ansicht
        /// </summary>
        AdvancedView = 5,
    }
    
    /// <summary>
    /// Represents an item with an identifier and a display string.
    /// </summary>
    public interface IBasicItem {
        
        string ID {
            get;
        }
        
        string DisplayString {
            get;
        }
    }
    
    /// <summary>
    /// Contains column field setting information of the GetItems3 method.
    /// </summary>
    public struct GetItems3ColumnInfo {
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the DOCUMENTS_COUNT field.
        /// </summary>
        public bool DOCUMENTS_COUNT;

        /// <summary>
        /// Boolean value that indicates whether the method should fill the COPY_RECIPIENTS_COUNT field.
        /// </summary>
        public bool COPY_RECIPIENTS_COUNT;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the MEDIUMCODE field.
        /// </summary>
        public bool MEDIUMCODE;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the CATEGORYCODE field.
        /// </summary>
        public bool CATEGORYCODE;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the REL_INBOXSENTID field.
        /// </summary>
        public bool REL_INBOXSENTID;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the FIRSTNAME field.
        /// </summary>
        public bool FIRSTNAME;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the CONTACTPERSON field.
        /// </summary>
        public bool CONTACTPERSON;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the STREET field.
        /// </summary>
        public bool STREET;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the DISTRICT field.
        /// </summary>
        public bool DISTRICT;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the POSTALCODE field.
        /// </summary>
        public bool POSTALCODE;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the CITY field.
        /// </summary>
        public bool CITY;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the COUNTRY field.
        /// </summary>
        public bool COUNTRY;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the SUBJECT field.
        /// </summary>
        public bool SUBJECT;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the INTERNALDATE field.
        /// </summary>
        public bool INTERNALDATE;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the FILING field.
        /// </summary>
        public bool FILING;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the PROCESS field.
        /// </summary>
        public bool PROCESS;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the POSTAGE field.
        /// </summary>
        public bool POSTAGE;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the RESUBMISSION field.
        /// </summary>
        public bool RESUBMISSION;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the PBOOL01 field.
        /// </summary>
        public bool PBOOL01;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the PBOOL02 field.
        /// </summary>
        public bool PBOOL02;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the PNUM01 field.
        /// </summary>
        public bool PNUM01;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the PNUM02 field.
        /// </summary>
        public bool PNUM02;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the PTEXT01 field.
        /// </summary>
        public bool PTEXT01;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the PTEXT02 field.
        /// </summary>
        public bool PTEXT02;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the PERSON1 field.
        /// </summary>
        public bool PERSON1;
        
        /// <summary>
        /// Boolean value that indicates whether the method should fill the TIME_STAMP field.
        /// </summary>
        public bool TIME_STAMP;
    }
}

namespace Postbook.webServices {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Represents the method that handles the GetLatestVersionCompleted event of a GetLatestVersionCompletedEventArgs.
    /// </summary>
    /// <param name="sender"><see cref="object"/> that raised the event.</param>
    /// <param name="e">The event data.</param>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    public delegate void GetLatestVersionCompletedEventHandler(object sender, GetLatestVersionCompletedEventArgs e);
    
    /// <summary>
    /// Represents the method that handles the SayHelloWorldCompleted event of a SayHelloWorldCompletedEventArgs.
    /// </summary>
    /// <param name="sender"><see cref="object"/> that raised the event.</param>
    /// <param name="e">The event data.</param>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    public delegate void SayHelloWorldCompletedEventHandler(object sender, SayHelloWorldCompletedEventArgs e);
    
    /// <summary>
    /// Represents the method that handles the RequestLicenseKeyCompleted event of a RequestLicenseKeyCompletedEventArgs.
    /// </summary>
    /// <param name="sender"><see cref="object"/> that raised the event.</param>
    /// <param name="e">The event data.</param>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    public delegate void RequestLicenseKeyCompletedEventHandler(object sender, RequestLicenseKeyCompletedEventArgs e);
    
    /// <summary>
    /// Represents the method that handles the RequestLicenseKey6Completed event of a RequestLicenseKey6CompletedEventArgs.
    /// </summary>
    /// <param name="sender"><see cref="object"/> that raised the event.</param>
    /// <param name="e">The event data.</param>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    public delegate void RequestLicenseKey6CompletedEventHandler(object sender, RequestLicenseKey6CompletedEventArgs e);
}
