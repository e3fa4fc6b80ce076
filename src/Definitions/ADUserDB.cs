/*
 * Searches a directory through System.DirectoryServices and turns each search result into an
 * ADUserItem. Single-valued attributes are read with GetProperty, while userAccountControl,
 * memberOf and objectSid are converted by dedicated helpers. GetItems can keep only enabled or
 * only disabled accounts, sorts the list with ADUserItem.CompareTo, and reports failure through
 * ADUserDBGetItemsReturnValue instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Security.Principal;

namespace Postbook.Definitions
{
    public static class ADUserDB
    {
        public static ADUserDBGetItemsReturnValue GetItems(string SearchPath, string SearchFilter, bool? AccountDisable)
        {
            ADUserDBGetItemsReturnValue returnValue = new ADUserDBGetItemsReturnValue();

            try
            {
                // An empty path is treated as an error so that it lands in the catch and sets
                // ExceptionMessage. On any failure ADUserItems stays null; on success
                // ExceptionMessage stays null.
                if (SearchPath == string.Empty)
                    throw new Exception();

                List<ADUserItem> temp = new List<ADUserItem>();

                using (DirectoryEntry searchEntry = new DirectoryEntry(SearchPath))
                using (DirectorySearcher directorySearcher = new DirectorySearcher(searchEntry))
                {
                    directorySearcher.Filter = SearchFilter;
                    // A nonzero PageSize makes the searcher fetch results in pages, so FindAll can
                    // return more entries than fit in a single server response.
                    directorySearcher.PageSize = 1000;

                    using (SearchResultCollection searchResultCollection = directorySearcher.FindAll())
                    {

                        foreach (SearchResult searchResult in searchResultCollection)
                        {
                            ADUserItem item = new ADUserItem();

                            item.AccountDisable = GetAccountDisable(searchResult);
                            item.Cn = GetProperty(searchResult, "cn");
                            item.Company = GetProperty(searchResult, "company");
                            item.Department = GetProperty(searchResult, "department");
                            item.DisplayName = GetProperty(searchResult, "displayName");
                            item.FacsimileTelephoneNumber = GetProperty(searchResult, "facsimileTelephoneNumber");
                            item.GivenName = GetProperty(searchResult, "givenName");
                            item.Groups = GetGroups(searchResult);
                            item.Initials = GetProperty(searchResult, "initials");
                            item.Mail = GetProperty(searchResult, "mail");
                            item.ObjectSid = GetObjectSid(searchResult);
                            item.SamAccountName = GetProperty(searchResult, "samAccountName");
                            item.Sn = GetProperty(searchResult, "sn");
                            item.TelephoneNumber = GetProperty(searchResult, "telephoneNumber");
                            item.Title = GetProperty(searchResult, "title");
                            item.UserPrincipalName = GetProperty(searchResult, "userPrincipalName");

                            // A null AccountDisable keeps every entry; true keeps only disabled
                            // accounts, and false keeps only enabled ones.
                            if (!AccountDisable.HasValue || AccountDisable.Value == item.AccountDisable)
                                temp.Add(item);
                        }
                    }
                }

                // Sorts by surname, then given name, then display name. GetProperty supplies empty
                // strings for missing attributes, so none of the compared fields is null here.
                temp.Sort();
                returnValue.ADUserItems = temp;
            }
            catch(Exception ex)
            {
                returnValue.ExceptionMessage = ex.Message;
            }

            return returnValue;
        }

        private static bool GetAccountDisable(SearchResult SearchResult)
        {
            bool accountDisable = false;

            if (SearchResult.Properties.Contains("userAccountControl"))
            {
                // The 2 bit of userAccountControl is the account-disabled flag: 514 & 2 = 2 gives
                // true, and 512 & 2 = 0 gives false. Only the first value is read, and a missing
                // attribute counts as enabled.
                accountDisable = Convert.ToBoolean(Convert.ToInt32(SearchResult.Properties["userAccountControl"][0]) & 2);
            }

            return accountDisable;
        }

        private static string[] GetGroups(SearchResult SearchResult)
        {
            List<string> groups = new List<string>();

            if (SearchResult.Properties.Contains("memberOf"))
            {
                foreach (object item in SearchResult.Properties["memberOf"])
                {
                    string temp = item as string;

                    // memberOf holds distinguished names. This keeps the text between the
                    // three-character prefix and the first comma, so "CN=Sales,OU=Groups" yields
                    // "Sales". A value without a comma makes Substring throw, which ends the whole
                    // GetItems call through its catch.
                    if (temp != null)
                        groups.Add(temp.Substring(3, temp.IndexOf(',') - 3));
                }
            }

            return groups.ToArray();
        }

        private static string GetObjectSid(SearchResult SearchResult)
        {
            string objectSid = string.Empty;

            if (SearchResult.Properties.Contains("objectSid"))
            {
                // objectSid is stored as bytes. SecurityIdentifier parses them from offset 0, and
                // ToString gives the S-1-... text form; the result is an empty string when the
                // attribute is absent.
                objectSid = new SecurityIdentifier((byte[])SearchResult.Properties["objectSid"][0], 0).ToString();
            }

            return objectSid;
        }

        private static string GetProperty(SearchResult SearchResult, string PropertyName)
        {
            string property = string.Empty;

            if (SearchResult.Properties.Contains(PropertyName))
            {
                // Only the first value of a multi-valued attribute is returned, and a missing
                // attribute gives string.Empty rather than null.
                property = SearchResult.Properties[PropertyName][0].ToString();
            }

            return property;
        }
    }

    /// <summary>
    /// GetItems sets exactly one of the two properties: the sorted list on success, or the
    /// exception message on failure.
    /// </summary>
    public class ADUserDBGetItemsReturnValue
    {
        public string ExceptionMessage { get; set; }
        public System.Collections.Generic.List<ADUserItem> ADUserItems { get; set; }
    }
}
