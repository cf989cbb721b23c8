/*
 * Holds records of three integers (HivID, CsoportID, OsztalyID) plus a bool OsztalyBontott, and
 * converts lists of them to and from XML text. LoadFromXML parses CsoportOsztaly elements by
 * attribute position into the instance's own properties and snapshots each one into a new object,
 * leaving the instance holding the last record. SaveToXML emits the Generator's list in the same
 * attribute order inside a CsoportOsztalyok root. Because that root name differs, the loader's
 * exact-name search passes over it.
 */
using OrarendGenerator.Exceptions;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Linq;

namespace OrarendGenerator.Classes
{
    public class CsoportOsztaly
    {
        public int HivID { get; set; }
        public int CsoportID { get; set; }
        public int OsztalyID { get; set; }
        public bool OsztalyBontott { get; set; }

        public CsoportOsztaly()
        {
        }
        public CsoportOsztaly(CsoportOsztaly eredeti)
        {
            this.HivID = eredeti.HivID;
            this.CsoportID = eredeti.CsoportID;
            this.OsztalyID = eredeti.OsztalyID;
            this.OsztalyBontott = eredeti.OsztalyBontott;
        }
        /// <summary>
        /// Osztalybontott defaults to true when omitted, the same fallback LoadFromXML uses for an
        /// empty attribute.
        /// </summary>
        public CsoportOsztaly(int HivID, int CsoportID, int OsztalyID, bool Osztalybontott = true)
        {
            this.HivID = HivID;
            this.CsoportID = CsoportID;
            
            this.OsztalyID = OsztalyID;
            this.OsztalyBontott = Osztalybontott;
        }


        public List<CsoportOsztaly> LoadFromXML(Byte[] file)
        {
            Stream stream = new MemoryStream(file);
            List<CsoportOsztaly> path = new List<CsoportOsztaly>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                reader.XmlResolver = null;
                while (reader.ReadToFollowing("CsoportOsztaly"))
                {
                    // Expected order is hivID, CsoportID, OsztalyID, Osztalybontott; the names are
                    // not checked. A missing trailing attribute leaves the reader on the previous
                    // one, whose value is then read again.
                    reader.MoveToFirstAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        // Non-numeric text makes Int32.Parse throw; empty text maps to -1 for each
                        // of the three IDs.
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
                        this.OsztalyID = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.OsztalyID = -1;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        // Parses the "True" or "False" text that bool.ToString wrote; any other
                        // non-empty text throws FormatException.
                        this.OsztalyBontott = Boolean.Parse(reader.Value);
                    }
                    else
                    {
                        this.OsztalyBontott = true;
                    }
                    // The snapshot separates the list entry from this instance's fields, which the
                    // next iteration overwrites.
                    path.Add(new CsoportOsztaly(HivID, CsoportID, OsztalyID, OsztalyBontott));


                }
            }
            return path;
        }
        public String SaveToXML(Generator g)
        {
            string text = "<CsoportOsztalyok>";
            if (g.CsoportOsztalyok != null)
            {
                foreach(CsoportOsztaly p in g.CsoportOsztalyok)
                {
                    // This attribute order must match the positional reads in LoadFromXML.
                    XElement text2 = new XElement("CsoportOsztaly",
                        new XAttribute("hivID", p.HivID.ToString()),
                        new XAttribute("CsoportID", p.CsoportID.ToString()),
                        new XAttribute("OsztalyID", p.OsztalyID.ToString()),
                        new XAttribute("Osztalybontott", p.OsztalyBontott.ToString())
                        );
                    // Each element is appended directly after the previous one; the loader locates
                    // elements by name, so no line breaks are needed.
                    text += text2.ToString();
                }
            }
            text += "\n</CsoportOsztalyok>";
            return text;
        }
    }
}
