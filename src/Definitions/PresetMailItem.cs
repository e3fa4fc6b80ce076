/*
 * Holds one preset mail entry in memory: direction and internal/external flags, addressee fields,
 * subject, an internal date, four generic slots each for boolean, date, number and text values,
 * and a timestamp. It implements IBasicItem, and DisplayString formats the integer id with
 * GlobalConfiguration.InboxSentIDFormatString. ValidationResult checks the required fields in a
 * fixed order, and some of those checks depend on GlobalConfiguration switches. The constructor
 * gives each new instance a fresh Guid and the current time, so a new item already passes the
 * timestamp check.
 */
using System;

using Postbook.Configuration;

namespace Postbook.Definitions {
  public class PresetMailItem : IBasicItem {
    /// <summary>
    /// The integer id used for ID and DisplayString; it is separate from the Guid in uID.
    /// </summary>
    private int presetMailID;
    /// <summary>
    /// A separate Guid identifier, set to a new value by the constructor.
    /// </summary>
    private Guid uID;
    /// <summary>
    /// Only Mode.Inbox and Mode.Sent pass validation.
    /// </summary>
    private Mode mode;
    /// <summary>
    /// The trailing underscore is needed because internal is a C# keyword.
    /// </summary>
    private Internal internal_;
    /// <summary>
    /// Of the addressee fields, only lastName is always required; street, postalCode and city are
    /// required only when the matching GlobalConfiguration switch is on.
    /// </summary>
    private string salutation;
    private string lastName;
    private string firstName;
    private string contactPerson;
    private string street;
    private string district;
    private string postalCode;
    private string city;
    private string country;
    private string subject;
    /// <summary>
    /// Optional; validation does not check it.
    /// </summary>
    private Nullable<DateTime> internalDate;
    /// <summary>
    /// The generic property slots are not validated; the constructor sets the booleans to false,
    /// and the other slots stay null until assigned.
    /// </summary>
    private bool propertyBoolean01;
    private bool propertyBoolean02;
    private bool propertyBoolean03;
    private bool propertyBoolean04;
    private Nullable<DateTime> propertyDate01;
    private Nullable<DateTime> propertyDate02;
    private Nullable<DateTime> propertyDate03;
    private Nullable<DateTime> propertyDate04;
    private Nullable<double> propertyNumber01;
    private Nullable<double> propertyNumber02;
    private Nullable<double> propertyNumber03;
    private Nullable<double> propertyNumber04;
    private string propertyText01;
    private string propertyText02;
    private string propertyText03;
    private string propertyText04;
    /// <summary>
    /// Required for validation; the constructor fills it with the local time of creation.
    /// </summary>
    private Nullable<DateTime> timeStamp;

    public int PresetMailID {
      get { return presetMailID; }
      set { presetMailID = value; }
    }

    public Guid UID {
      get { return uID; }
      set { uID = value; }
    }

    public Mode Mode {
      get { return mode; }
      set { mode = value; }
    }

    public Internal Internal {
      get { return internal_; }
      set { internal_ = value; }
    }

    public string Salutation {
      get { return salutation; }
      set { salutation = value; }
    }

    public string LastName {
      get { return lastName; }
      set { lastName = value; }
    }

    public string FirstName {
      get { return firstName; }
      set { firstName = value; }
    }

    public string ContactPerson {
      get { return contactPerson; }
      set { contactPerson = value; }
    }

    public string Street {
      get { return street; }
      set { street = value; }
    }

    public string District {
      get { return district; }
      set { district = value; }
    }

    public string PostalCode {
      get { return postalCode; }
      set { postalCode = value; }
    }

    public string City {
      get { return city; }
      set { city = value; }
    }

    public string Country {
      get { return country; }
      set { country = value; }
    }

    public string Subject {
      get { return subject; }
      set { subject = value; }
    }

    public Nullable<DateTime> InternalDate {
      get { return internalDate; }
      set { internalDate = value; }
    }

    public bool PropertyBoolean01 {
      get { return propertyBoolean01; }
      set { propertyBoolean01 = value; }
    }

    public bool PropertyBoolean02 {
      get { return propertyBoolean02; }
      set { propertyBoolean02 = value; }
    }

    public bool PropertyBoolean03 {
      get { return propertyBoolean03; }
      set { propertyBoolean03 = value; }
    }

    public bool PropertyBoolean04 {
      get { return propertyBoolean04; }
      set { propertyBoolean04 = value; }
    }

    public Nullable<DateTime> PropertyDate01 {
      get { return propertyDate01; }
      set { propertyDate01 = value; }
    }

    public Nullable<DateTime> PropertyDate02 {
      get { return propertyDate02; }
      set { propertyDate02 = value; }
    }

    public Nullable<DateTime> PropertyDate03 {
      get { return propertyDate03; }
      set { propertyDate03 = value; }
    }

    public Nullable<DateTime> PropertyDate04 {
      get { return propertyDate04; }
      set { propertyDate04 = value; }
    }

    public Nullable<double> PropertyNumber01 {
      get { return propertyNumber01; }
      set { propertyNumber01 = value; }
    }

    public Nullable<double> PropertyNumber02 {
      get { return propertyNumber02; }
      set { propertyNumber02 = value; }
    }

    public Nullable<double> PropertyNumber03 {
      get { return propertyNumber03; }
      set { propertyNumber03 = value; }
    }

    public Nullable<double> PropertyNumber04 {
      get { return propertyNumber04; }
      set { propertyNumber04 = value; }
    }

    public string PropertyText01 {
      get { return propertyText01; }
      set { propertyText01 = value; }
    }

    public string PropertyText02 {
      get { return propertyText02; }
      set { propertyText02 = value; }
    }

    public string PropertyText03 {
      get { return propertyText03; }
      set { propertyText03 = value; }
    }

    public string PropertyText04 {
      get { return propertyText04; }
      set { propertyText04 = value; }
    }

    public Nullable<DateTime> TimeStamp {
      get { return timeStamp; }
      set { timeStamp = value; }
    }

    public string ID => presetMailID.ToString();

    /// <summary>
    /// With a format string such as "D5", id 42 would display as "00042".
    /// </summary>
    public string DisplayString => presetMailID.ToString(GlobalConfiguration.InboxSentIDFormatString);

    public ReturnValue ValidationResult {
      get {
        ReturnValue returnResult = ReturnValue.NoError;

        // The checks run in order and the first failure wins, but every failure returns the same
        // RequiredFieldEmpty, so a caller cannot tell which field is missing.
        if (mode != Mode.Inbox && mode != Mode.Sent)
          returnResult = ReturnValue.RequiredFieldEmpty;
        else if (internal_ != Internal.External && internal_ != Internal.Internal)
          returnResult = ReturnValue.RequiredFieldEmpty;
        else if (string.IsNullOrEmpty(lastName))
          returnResult = ReturnValue.RequiredFieldEmpty;
        else if (GlobalConfiguration.EnforceStreet == true && string.IsNullOrEmpty(street))
          returnResult = ReturnValue.RequiredFieldEmpty;
        else if (GlobalConfiguration.EnforcePostalCode == true && string.IsNullOrEmpty(postalCode))
          returnResult = ReturnValue.RequiredFieldEmpty;
        else if (GlobalConfiguration.EnforceCity == true && string.IsNullOrEmpty(city))
          returnResult = ReturnValue.RequiredFieldEmpty;
        else if (string.IsNullOrEmpty(subject))
          returnResult = ReturnValue.RequiredFieldEmpty;
        else if (timeStamp.HasValue == false)
          returnResult = ReturnValue.RequiredFieldEmpty;

        return returnResult;
      }
    }

    public PresetMailItem() {
      // Each instance gets its own Guid, so two items built in a row never share a uID.
      uID = System.Guid.NewGuid();
      propertyBoolean01 = false;
      propertyBoolean02 = false;
      propertyBoolean03 = false;
      propertyBoolean04 = false;
      // DateTime.Now is local time, not UTC.
      timeStamp = DateTime.Now;
    }
  }
}
