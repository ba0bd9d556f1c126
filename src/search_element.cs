/*
 * Finds the name of an element in an EA repository by its ElementID, searching the models one
 * after another depth-first. Within a package, each element and its nested elements are checked
 * before any subpackage. The empty string means not found and is what keeps each loop going. A
 * trace of every step builds up in a log string passed by reference and is written to a file only
 * on request.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace yasmine_ea_addin
{
    class search_element
    {
        public static string search(int ElementID, EA.Repository Repository, Boolean write_log = false)
        {
            string element_name = "";

            string log = "Searching for element with ID " + ElementID;

            if (Repository.Models.Count < 1)
            {
                log += "No models...\n";
            }

            // Stops at the first model whose search returns a name.
            for (Int16 x = 0; x < Repository.Models.Count && element_name.Equals(""); x++)
            {
                element_name = searchElementInPackage(Repository.Models.GetAt(x), ElementID, ref log);
            }

            if (write_log)
            {
                // The file name includes the ID, so searches for different IDs write separate
                // logs.
                File.WriteAllText(@"D:\log" + ElementID + ".txt", log);
            }

            return element_name;


        }

        static string searchElementInPackage(EA.Package package, int ElementID, ref string log)
        {
            string element_name = "";
            log += "Searching in the package '" + package.Name + "'\n";
            for (Int16 x = 0; x < package.Elements.Count && element_name.Equals(""); x++)
            {
                EA.Element current_element = package.Elements.GetAt(x);
                if (current_element.ElementID == ElementID)
                {
                    element_name = current_element.Name;
                    log += "Found element with name '" + element_name + "'\n";
                }
                else
                {
                    // A result from the nested search ends the loop through the remaining elements
                    // of this package.
                    element_name = searchElementInElement(current_element, ElementID, ref log);
                    log += "element_name='" + element_name + "'\n";
                }
            }

            if (element_name.Equals(""))
            {
                for (Int16 x = 0; x < package.Packages.Count && element_name.Equals(""); x++)
                {
                    element_name = searchElementInPackage(package.Packages.GetAt(x), ElementID, ref log);
                    log += "element_name='" + element_name + "'\n";
                }
            }

            log += "element_name='" + element_name + "'\n";
            return element_name;

        }

        /// <summary>
        /// Checks the direct children of Element, recursing into each child's own elements until a
        /// name is found; an element with no children returns the empty string.
        /// </summary>
        static string searchElementInElement(EA.Element Element, int ElementID, ref string log)
        {
            string element_name = "";
            log += "Searching in the element '" + Element.Name + "'\n";

            for (Int16 x = 0; x < Element.Elements.Count && element_name.Equals(""); x++)
            {
                EA.Element current_element = Element.Elements.GetAt(x);
                if (current_element.ElementID == ElementID)
                {
                    element_name = current_element.Name;
                    log += "Found element with name '" + element_name + "'\n";
                }
                else
                {
                    element_name = searchElementInElement(current_element, ElementID, ref log);
                    log += "element_name='" + element_name + "'\n";
                }
            }
            log += "element_name='" + element_name + "'\n";
            return element_name;

        }
    }
}
