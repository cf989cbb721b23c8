/*
 * Holds records of three integers (HivID, CsoportID, TeremID) and converts lists of them to and
 * from XML text. LoadFromXML finds CsoportTerem elements, reads the three attributes by position
 * into the instance's own properties and adds a copy for each element. SaveToXML writes the
 * Generator's list back in that same order inside a CsoportTermek root. Because reading is
 * positional, the saved attribute name CsopID does not have to match the CsoportID property.
 */
using OrarendGenerator.Exceptions;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Linq;

namespace OrarendGenerator.Classes
{
    public class CsoportTerem
    {
        public int HivID { get; set; }
        public int CsoportID { get; set; }
        public int TeremID { get; set; }

        public CsoportTerem()
        {
        }
        /// <summary>
        /// Copies all three IDs; assignment order has no effect on the result.
        /// </summary>
        public CsoportTerem(CsoportTerem eredeti)
        {
            this.CsoportID = eredeti.CsoportID;
            this.HivID = eredeti.HivID;
            this.TeremID = eredeti.TeremID;
        }
        public CsoportTerem(int HivID,int CsoportID, int TeremID)
        {
            this.HivID = HivID;
            this.CsoportID = CsoportID;
            this.TeremID = TeremID;
        }


        public List<CsoportTerem> LoadFromXML(Byte[] file)
        {
            Stream stream = new MemoryStream(file);
            List<CsoportTerem> newCsoportTermek = new List<CsoportTerem>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                reader.XmlResolver = null;
                while (reader.ReadToFollowing("CsoportTerem"))
                {
                    // Order is hivID, CsopID, TeremID. An empty value becomes -1; non-numeric text
                    // makes Int32.Parse throw FormatException.
                    reader.MoveToFirstAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.HivID = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.HivID = -1;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.CsoportID = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.CsoportID = -1;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.TeremID = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.TeremID = -1;
                    }
                    // Copying out of this instance's fields keeps each list entry independent of
                    // later iterations.
                    newCsoportTermek.Add(new CsoportTerem(this.HivID, this.CsoportID, this.TeremID));

                }
            }
            return newCsoportTermek;
        }
        public String SaveToXML(Generator g)
        {
            // A null collection still produces an empty CsoportTermek wrapper.
            string text = "<CsoportTermek>";
            if (g.CsoportTermek != null)
            {
                foreach (CsoportTerem p in g.CsoportTermek)
                {
                    // Each XElement is written on its own line; LoadFromXML relies on the order of
                    // these attributes.
                    XElement text2 = new XElement("CsoportTerem",
                         new XAttribute("hivID", p.HivID.ToString()),
                        new XAttribute("CsopID", p.CsoportID.ToString()),
                        new XAttribute("TeremID", p.TeremID.ToString())
                        );
                    text += "\n" + text2.ToString();
                }
            }
            text += "\n</CsoportTermek>";
            return text;
        }
    }
}
