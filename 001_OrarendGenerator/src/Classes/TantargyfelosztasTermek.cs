/*
 * Holds records of three integers (HivID, TantargyfelosztasID, TeremID) and converts lists of them
 * to and from XML text. SaveToXML gives both the root and each child the name
 * TantargyfelosztasTermek, so LoadFromXML's exact-name search meets the root as well. The loader
 * reads the three attributes by position into this instance's properties and adds a copy for each
 * element. Afterwards the instance holds the last record's values.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Linq;

namespace OrarendGenerator.Classes
{
    public class TantargyfelosztasTermek
    {
        public int HivID { get; set; }
        public int TantargyfelosztasID { get; set; }
        public int TeremID { get; set; }
        public TantargyfelosztasTermek()
        {
        }
        public TantargyfelosztasTermek(TantargyfelosztasTermek eredeti)
        {
            this.HivID = eredeti.HivID;
            this.TantargyfelosztasID = eredeti.TantargyfelosztasID;
            this.TeremID = eredeti.TeremID;
        }
        public TantargyfelosztasTermek(int HivID, int TantargyfelosztasID, int TeremID)
        {
            this.HivID = HivID;
            this.TantargyfelosztasID = TantargyfelosztasID;
            this.TeremID = TeremID;
        }

        public List<TantargyfelosztasTermek> LoadFromXML(Byte[] file)
        {
            Stream stream = new MemoryStream(file);
            List<TantargyfelosztasTermek> newPedagogusTermek = new List<TantargyfelosztasTermek>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                reader.XmlResolver = null;
                // Matches elements named TantargyfelosztasTermek, which is also the name of the
                // root element SaveToXML writes; the root, having no attributes, is passed over.
                while (reader.ReadToFollowing("TantargyfelosztasTermek"))
                {
                    // Any other attribute-less element of this name is skipped the same way and
                    // adds no record; otherwise the reader now sits on hivID, followed by
                    // TantargyfelosztasID and TeremID.
                    if (!reader.MoveToFirstAttribute()) continue;
                    if (!reader.Value.Equals(""))
                    {
                        // Non-numeric text makes Int32.Parse throw FormatException; empty text
                        // gives -1 for each of the three IDs.
                        this.HivID = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.HivID = -1;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.TantargyfelosztasID = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.TantargyfelosztasID = -1;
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
                    // The new object snapshots the scratch fields, so the next iteration cannot
                    // change this entry.
                    newPedagogusTermek.Add(new TantargyfelosztasTermek( this.HivID, this.TantargyfelosztasID, this.TeremID));


                }
            }
            return newPedagogusTermek;
        }
        public String SaveToXML(Generator g)
        {
            // Root and children share one element name; the root must stay free of attributes for
            // LoadFromXML to tell it apart from the children.
            string text = "<TantargyfelosztasTermek>";
            if (g.TantargyfelosztasTermek != null)
            {
                foreach (TantargyfelosztasTermek p in g.TantargyfelosztasTermek)
                {
                    // This attribute order must match the positional reads in LoadFromXML.
                    XElement text2 = new XElement("TantargyfelosztasTermek",
                        new XAttribute("hivID", p.HivID.ToString()),
                        new XAttribute("TantargyfelosztasID", p.TantargyfelosztasID.ToString()),
                        new XAttribute("TeremID", p.TeremID.ToString())
                        );
                    text += "\n" + text2.ToString();
                }
            }
            text += "\n</TantargyfelosztasTermek>";
            return text;
        }
    }
}
