/*
 * One link between a person and an agent, identified by UserSwitchingID. Both display strings call
 * PersonDB.Open on every access. As a result, each CompareTo, which orders links by the person's
 * display string, makes two database loads. Validation only checks that both person IDs are
 * nonzero.
 */
using System;
using System.Data.Common;
using Postbook.Data;

namespace Postbook.Definitions
{
    public class UserSwitchingItem : IComparable
    {
        private int userSwitchingID;
        private int personID;
        private int agentPersonID;


        #region Public Properties

        public int UserSwitchingID
        {
            get { return userSwitchingID; }
            set { userSwitchingID = value; }
        }

        public int PersonID
        {
            get { return personID; }
            set { personID = value; }
        }

        public int AgentPersonID
        {
            get { return agentPersonID; }
            set { agentPersonID = value; }
        }

        public string PersonDisplayString
        {
            // Nothing is cached, so each read loads the person again from PersonDB.
            get { return PersonDB.Open(personID).DisplayString; }
        }

        public string AgentPersonDisplayString
        {
            get { return PersonDB.Open(agentPersonID).DisplayString; }
        }

        public int CompareTo(object obj)
        {
            if (obj is UserSwitchingItem)
            {
                UserSwitchingItem item = (UserSwitchingItem)obj;
                // The comparison uses the culture-sensitive String.CompareTo on the person side
                // only, so two links for the same person compare as equal whatever their agents
                // are.
                return this.PersonDisplayString.CompareTo(item.PersonDisplayString);
            }
            else
                throw new ArgumentException("Object is not UserSwitchingItem");
        }

        public ReturnValue ValidationResult
        {
            get
            {
                ReturnValue rv = ReturnValue.NoError;

                if ((personID == 0) || (agentPersonID == 0))
                    rv = ReturnValue.RequiredFieldEmpty;

                return rv;
            }
        }

        #endregion Public Properties
    }
}
