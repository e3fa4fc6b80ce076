/*
 * Holds one directory user's attributes as plain get/set properties, all strings except the
 * disabled flag and the group-name array. It orders items for List.Sort by surname, then given
 * name, then display name. ADUserDB.GetItems fills the instances and never leaves a string
 * property null.
 */
using System;

namespace Postbook.Definitions
{
    public class ADUserItem : IComparable
    {
        /// <summary>
        /// True when the account-disabled bit of userAccountControl is set; defaults to false.
        /// </summary>
        private bool accountDisable;
        public bool AccountDisable
        {
            get { return accountDisable; }
            set { accountDisable = value; }
        }

        private string cn;
        public string Cn
        {
            get { return cn; }
            set { cn = value; }
        }

        private string company;
        public string Company
        {
            get { return company; }
            set { company = value; }
        }

        private string department;
        public string Department
        {
            get { return department; }
            set { department = value; }
        }

        private string displayName;
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        private string facsimileTelephoneNumber;
        public string FacsimileTelephoneNumber
        {
            get { return facsimileTelephoneNumber; }
            set { facsimileTelephoneNumber = value; }
        }

        private string givenName;
        public string GivenName
        {
            get { return givenName; }
            set { givenName = value; }
        }

        /// <summary>
        /// Holds common names cut from memberOf distinguished names rather than the full names. The
        /// array is empty when the user has no memberOf values.
        /// </summary>
        private string[] groups;
        public string[] Groups
        {
            get { return groups; }
            set { groups = value; }
        }

        private string initials;
        public string Initials
        {
            get { return initials; }
            set { initials = value; }
        }

        private string mail;
        public string Mail
        {
            get { return mail; }
            set { mail = value; }
        }

        /// <summary>
        /// The SID in string form, or empty when the entry has none.
        /// </summary>
        private string objectSid;
        public string ObjectSid
        {
            get { return objectSid; }
            set { objectSid = value; }
        }

        private string samAccountName;
        public string SamAccountName
        {
            get { return samAccountName; }
            set { samAccountName = value; }
        }

        private string sn;
        public string Sn
        {
            get { return sn; }
            set { sn = value; }
        }

        private string telephoneNumber;
        public string TelephoneNumber
        {
            get { return telephoneNumber; }
            set { telephoneNumber = value; }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        private string userPrincipalName;
        public string UserPrincipalName
        {
            get { return userPrincipalName; }
            set { userPrincipalName = value; }
        }
        
        /// <summary>
        /// Uses culture-sensitive string.CompareTo and falls through to the next field only on a
        /// tie. An Sn of "B" against "A" decides at once; equal Sn and GivenName leave DisplayName
        /// to decide. A null Sn, GivenName or DisplayName on this instance throws
        /// NullReferenceException, and an argument of any other type throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ADUserItem)
            {
                ADUserItem temp = (ADUserItem)obj;
                
                if (Sn.CompareTo(temp.Sn) != 0)
                    return Sn.CompareTo(temp.Sn);
                else if (GivenName.CompareTo(temp.GivenName) != 0)
                    return GivenName.CompareTo(temp.GivenName);
                else
                    return DisplayName.CompareTo(temp.DisplayName);
            }
            else
                throw new ArgumentException("Object is not ADUserItem");
        }

        /// <summary>
        /// Sets the flag explicitly; the string properties stay null until they are assigned.
        /// </summary>
        public ADUserItem()
        {
            this.accountDisable = false;
        }
    }
}
