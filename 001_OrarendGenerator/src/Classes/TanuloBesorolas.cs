/*
 * Holds records of an integer HivID, a string Oktazon and two integer IDs, OsztalyId and
 * CsoportId, and converts lists of them to and from XML text. LoadFromXML finds TanuloBesorolas
 * elements, reads four attributes by position into this instance's own properties and appends a
 * copy of each, so the instance ends up with the last record. SaveToXML writes the Generator's
 * list in the same order inside a TanuloBesorolasok root, which the loader's exact-name search
 * does not match.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Linq;

namespace OrarendGenerator.Classes
{
    public class TanuloBesorolas
    {
        public int HivID { get; set; }
        public string Oktazon { get; set; }
        public int OsztalyId { get; set; }
        public int CsoportId { get; set; }

        public TanuloBesorolas()
        {
        }
        public TanuloBesorolas(TanuloBesorolas eredeti)
        {
            this.HivID = eredeti.HivID;
            this.Oktazon = eredeti.Oktazon;
            this.OsztalyId = eredeti.OsztalyId;
            this.CsoportId = eredeti.CsoportId;
        }
        public TanuloBesorolas(int HivID, string Oktazon, int OsztalyId, int CsoportId)
        {
            this.HivID = HivID;
            this.Oktazon = Oktazon;
            this.OsztalyId = OsztalyId;
            this.CsoportId = CsoportId;
        }


        public List<TanuloBesorolas> LoadFromXML(Byte[] file)
        {
            Stream stream = new MemoryStream(file);
            List<TanuloBesorolas> newTanuloBesorolas = new List<TanuloBesorolas>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                reader.XmlResolver = null;

                while (reader.ReadToFollowing("TanuloBesorolas"))
                {
                    // Order is hivID, Oktazon, OsztalyId, CsoportId; the names are not compared,
                    // and a missing trailing attribute repeats the previous value.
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
                        // Oktazon is kept as text, so leading zeros survive: "0123" stays "0123"
                        // instead of becoming 123.
                        this.Oktazon = reader.Value.ToString();
                    }
                    else
                    {
                        this.Oktazon = "";
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        // Empty text gives -1; non-numeric text makes Int32.Parse throw
                        // FormatException.
                        this.OsztalyId = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.OsztalyId = -1;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        this.CsoportId = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        this.CsoportId = -1;
                    }
                    // The snapshot keeps this entry fixed while the next element overwrites the
                    // scratch fields.
                    newTanuloBesorolas.Add(new TanuloBesorolas(HivID, Oktazon,OsztalyId,CsoportId));


                }
            }
            return newTanuloBesorolas;
        }
        public String SaveToXML(Generator g)
        {
            
            // A null list still yields an empty TanuloBesorolasok wrapper.
            string text = "<TanuloBesorolasok>";
            if (g.TanuloBesorolasok != null)
            {
                foreach(TanuloBesorolas p in g.TanuloBesorolasok)
                {
                    // Oktazon.ToString() requires a non-null Oktazon. The attribute order must
                    // match the loader.
                    XElement text2 = new XElement("TanuloBesorolas",
                        new XAttribute("hivID", p.HivID.ToString()),
                        new XAttribute("Oktazon", p.Oktazon.ToString()),
                        new XAttribute("OsztalyId", p.OsztalyId.ToString()),
                        new XAttribute("CsoportId", p.CsoportId.ToString())
                        );
                    text += "\n" + text2.ToString();
                }
            }
            text += "\n</TanuloBesorolasok>";
            return text;
        }
    }
}
