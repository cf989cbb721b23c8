/*
 * Holds one record of seven values (integer HivID, bool Aktiv, integers DisztinktCsopID and
 * Hetirend, string Nev, integer Letszam, string Evfolyam) and converts lists of such records to
 * and from XML text. LoadFromXML walks a byte buffer for Csoport elements and reads their
 * attributes by position, not by name. The attribute order written by SaveToXML is therefore the
 * only contract between the two methods. While loading, the instance's own properties act as
 * scratch fields: each record is parsed into them and then copied into a new Csoport, so after the
 * call the instance holds the last record read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Linq;

namespace OrarendGenerator.Classes
{
    public class Csoport
    {
        public int HivID { get; set; }
        public bool Aktiv { get; set; }
        public int DisztinktCsopID { get; set; }
        public int Hetirend { get; set; }
        public string Nev { get; set; }
        public int Letszam { get; set; }
        public string Evfolyam { get; set; }
        public Csoport()
        {
        }
        /// <summary>
        /// Copies every property one by one; the two strings are shared references, which cannot
        /// cause trouble because strings are immutable.
        /// </summary>
        public Csoport(Csoport eredeti)
        {
            this.HivID = eredeti.HivID;
            this.Aktiv = eredeti.Aktiv;
            this.Hetirend = eredeti.Hetirend;
            this.DisztinktCsopID = eredeti.DisztinktCsopID;
            this.Nev = eredeti.Nev;
            this.Letszam = eredeti.Letszam;
            this.Evfolyam = eredeti.Evfolyam;
        }
        /// <summary>
        /// CsopNev is stored in Nev; LoadFromXML uses this constructor to snapshot each parsed
        /// record.
        /// </summary>
        public Csoport(int HivID, bool aktiv, int DisztinktCsopID, int hetirend, string CsopNev, int Letszam, string Evfolyam)
        {
            this.HivID = HivID;
            this.Aktiv = aktiv;
            this.Hetirend = hetirend;
            this.DisztinktCsopID = DisztinktCsopID;
            this.Nev = CsopNev;
            this.Letszam = Letszam;
            this.Evfolyam = Evfolyam;
        }


        public List<Csoport> LoadFromXML(Byte[] file)
        {
            // The whole buffer is wrapped in memory, so callers pass in bytes they have already
            // read.
            Stream stream = new MemoryStream(file);
            List<Csoport> newCsoport = new List<Csoport>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                // With no resolver, external DTDs and entities referenced by the document are not
                // fetched.
                reader.XmlResolver = null;
                // ReadToFollowing matches the exact element name, so the Csoportok root written by
                // SaveToXML is passed over and only its children are visited; an input with no
                // Csoport element yields an empty list.
                while (reader.ReadToFollowing("Csoport"))
                {
                    // Attributes are consumed in document order: hivID, aktiv, DisztinktCsopid,
                    // hetirend, CsopNev, Letszam, Evfolyam. If a trailing attribute is absent,
                    // MoveToNextAttribute returns false and stays put, so the previous attribute's
                    // value is read again for the next field.
                    reader.MoveToFirstAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        // Int32.Parse throws FormatException on non-numeric text such as "abc";
                        // only an empty value falls back to -1.
                        this.HivID = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.HivID = -1;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        // Boolean.Parse accepts "True" or "False" in any letter case, which
                        // matches what bool.ToString writes on save.
                        this.Aktiv = Boolean.Parse(reader.Value);
                    }
                    else
                    {
                        this.Aktiv = false;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.DisztinktCsopID = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.DisztinktCsopID = -1;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.Hetirend = Int32.Parse(reader.Value.ToString());
                    }
                    else
                    {
                        this.Hetirend = -1;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.Nev = reader.Value;
                    }
                    else
                    {
                        this.Nev = "";
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        // An empty Letszam becomes 0 here, not -1 as the ID fields do.
                        this.Letszam = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.Letszam = 0;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.Evfolyam = reader.Value;
                    }
                    else
                    {
                        this.Evfolyam = "";
                    }
                    // The unqualified names refer to this instance's properties, which were just
                    // overwritten above. The new object is a snapshot, so later iterations do not
                    // alter records already in the list.
                    newCsoport.Add(new Csoport(HivID, Aktiv, DisztinktCsopID, Hetirend, Nev, Letszam, Evfolyam));


                }
            }
            return newCsoport;
        }
        public String SaveToXML(Generator g)
        {
            // The root is built as plain text; each child comes from XElement.ToString, which
            // escapes quotes and ampersands in attribute values.
            string text = "<Csoportok>";
            // A null collection still yields an empty Csoportok wrapper, which LoadFromXML reads
            // back as an empty list.
            if (g.Csoportok != null)
            {
                foreach (Csoport p in g.Csoportok)
                {
                    // Attribute names differ from property names (CsopNev for Nev), and the loader
                    // ignores them. This attribute order must match the reading order in
                    // LoadFromXML. Nev and Evfolyam must be non-null because ToString is called on
                    // them.
                    XElement text2 = new XElement("Csoport",
                        new XAttribute("hivID", p.HivID.ToString()),
                        new XAttribute("aktiv", p.Aktiv.ToString()),
                        new XAttribute("DisztinktCsopid", p.DisztinktCsopID.ToString()),
                        new XAttribute("hetirend", p.Hetirend.ToString()),
                        new XAttribute("CsopNev", p.Nev.ToString()),
                        new XAttribute("Letszam", p.Letszam.ToString()),
                        new XAttribute("Evfolyam", p.Evfolyam.ToString())
                        );
                    text += "\n" + text2.ToString();
                }
            }
            text += "\n</Csoportok>";
            return text;
        }
    }
}
