/*
 * Holds records of an integer HivID, a bool Aktiv and a string DisztinktCsopNev, and converts
 * lists of them to and from XML text. LoadFromXML searches the buffer for DisztinktCsoport
 * elements, reads their attributes in order into this instance's own properties and stores a copy
 * of each. Afterwards the instance keeps the last values read. SaveToXML writes the Generator's
 * list in the same order inside a DisztinktCsoportok root; that name differs, so the root never
 * matches the loader's search.
 */
using OrarendGenerator.Exceptions;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Linq;

namespace OrarendGenerator.Classes
{
    public class DisztinktCsoport
    {
        public int HivID { get; set; }
        public bool Aktiv { get; set; }
        public string DisztinktCsopNev { get; set; }

        public DisztinktCsoport()
        {
        }
        public DisztinktCsoport(DisztinktCsoport eredeti)
        {
            this.HivID = eredeti.HivID;
            this.DisztinktCsopNev = eredeti.DisztinktCsopNev;
            this.Aktiv = eredeti.Aktiv;
        }
        public DisztinktCsoport(int HivID, bool aktiv, string DisztinktCsopNev)
        {
            this.HivID = HivID;
            this.Aktiv = aktiv;
            this.DisztinktCsopNev = DisztinktCsopNev;
        }


        public List<DisztinktCsoport> LoadFromXML(Byte[] file)
        {
            Stream stream = new MemoryStream(file);
            List<DisztinktCsoport> path = new List<DisztinktCsoport>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                reader.XmlResolver = null;
                while (reader.ReadToFollowing("DisztinktCsoport"))
                {
                    // Attributes are read by position: hivID, aktiv, DisztinktCsopNev. An empty ID
                    // gives -1, an empty flag false, and an empty name an empty string.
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
                        // Accepts the "True" or "False" written on save; any other text throws
                        // FormatException.
                        this.Aktiv = Boolean.Parse(reader.Value);
                    }
                    else
                    {
                        this.Aktiv = false;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.DisztinktCsopNev = reader.Value;
                    }
                    else
                    {
                        this.DisztinktCsopNev = "";
                    }
                    // Builds a new object from the scratch fields so the next element cannot
                    // change this entry.
                    path.Add(new DisztinktCsoport(HivID, Aktiv, DisztinktCsopNev));


                }
            }
            return path;
        }
        public String SaveToXML(Generator g)
        {
            string text = "<DisztinktCsoportok>";
            if (g.DisztinktCsoportok != null)
            {
                foreach (DisztinktCsoport p in g.DisztinktCsoportok)
                {
                    // DisztinktCsopNev is passed in as it is. A null name makes the XAttribute
                    // constructor throw ArgumentNullException, so names must be at least empty
                    // strings.
                    XElement text2 = new XElement("DisztinktCsoport",
                        new XAttribute("hivID", p.HivID.ToString()),
                        new XAttribute("aktiv", p.Aktiv.ToString()),
                        new XAttribute("DisztinktCsopNev", p.DisztinktCsopNev)
                        );
                    text += "\n" + text2.ToString();
                }
            }
            text += "\n</DisztinktCsoportok>";
            return text;
        }
    }
}
