using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Security;
using BelneTro.Properties;
using System.Collections;
using System.Management.Automation.Runspaces;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.DirectoryServices;

namespace BelneTro
{
    using System.Data.SQLite;
    using Microsoft.Win32;
    using Microsoft.Win32.SafeHandles;
    using MountService;
    using System.Security.Principal;



    public class Utils {
        /// <summary>
        /// Returns the string value of propertyReturned from each result whose parameter properties
        /// all equal the given values, ignoring case.
        /// </summary>
        public static string[] GetPSPropertyInfoStringValues(Collection<PSObject> results, string propertyReturned, List<KeyValuePair<string, object>> parameters)
        {
            string propertyToCheck = propertyReturned;
            bool excluded = false;
            ArrayList propertiesValues = new ArrayList();

            if (results != null && results.Count > 0)
            {

                for (int k = 0; k < results.Count; k++)
                {
                    // Match can return more than one property, so the exact name is checked on the
                    // first match before it is used.
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> currentProps = results[k].Properties.Match(propertyToCheck);
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> parameterProps = null;
                    if (currentProps.Count != 0 && currentProps[0].Name == propertyToCheck)
                    {


                        if (parameters != null)
                        {
                            for (int i = 0; i < parameters.Count; i++)
                            {
                                //Check for values that as well 
                                parameterProps = results[k].Properties.Match(parameters[i].Key);
                                //Match parameter found as well
                                if (parameterProps.Count != 0)
                                {//Check that values are correct too
                                    // A value that differs, or a parameter property that is
                                    // missing, excludes this result; the first mismatch stops the
                                    // check. A null parameter value would throw here.
                                    if (string.Compare(parameterProps[0].Value.ToString(), parameters[i].Value.ToString(), true) != 0)
                                    {
                                        excluded = true;
                                        break;
                                    }


                                }
                                else {
                                    excluded = true;
                                    break;
                                }





                            }
                        }

                        // With no parameters every result having the property is included; results
                        // whose property value is null are skipped.
                        if (!excluded)
                        {
                            if (currentProps[0].Value != null)
                            {
                                propertiesValues.Add(currentProps[0].Value.ToString());
                            }
                        }
                        // Reset for each result so one mismatch does not exclude the results after
                        // it.
                        excluded = false;


                    }


                }


            }

            // Empty or null input gives an empty array, not null.
            return (string[])propertiesValues.ToArray(typeof(string));
        }
    }
}
