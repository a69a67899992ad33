/*
 * Reads the column titles configured for a named grid from GridTitleInfo.xml in the executing
 * assembly's directory, and reports the grid's index through the ref parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Common
{
    internal class Util
    {
        public static List<string> GetGridTitleXMLFile(string gridName, ref int index)
        {
            try
            {
                string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string filePath = Path.Combine(directory, "GridTitleInfo.xml");
                XmlDocument doc = new XmlDocument();
                // A missing file returns null, which differs from the empty list returned when no
                // grid matches.
                if (!File.Exists(filePath))
                    return null;
                List<string> titles = new List<string>();
                doc.Load(filePath);
                XmlElement root = doc.DocumentElement;
                foreach (XmlNode gridNode in root.ChildNodes)
                {
                    XmlElement gridElement = (XmlElement)gridNode;
                    // Every matching grid is processed: titles accumulate and index ends with the
                    // last match's value. Without a match, index keeps the caller's value.
                    if (gridElement.GetAttribute("name") != gridName)
                        continue;
                    index = int.Parse(gridElement.GetAttribute("index"));
                    foreach (XmlNode titleNode in gridNode.ChildNodes)
                    {
                        titles.Add(((XmlElement)titleNode).GetAttribute("name"));
                    }
                }
                return titles;
            }
            catch (Exception)
            {
                // Any failure, such as a non-element child or a non-integer index, gives null, but
                // index may already have been overwritten.
                return null;
            }
        }
    }
}
