/*
 * Records one teaching assignment — teacher, subject, class, group, weekly hours and active flag —
 * and converts lists of them to and from XML. LoadFromXML reads seven attributes of each
 * Tantargyfelosztas element by position into this instance. It builds a fresh object from them for
 * each element, leaving this instance holding the last element's values. SaveToXML writes
 * g.Tantargyfelosztasok in the same order under a Tantargyfelosztasok root. The exact-name search
 * in LoadFromXML does not match that root.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml;
using System;
using System.Globalization;

namespace OrarendGenerator.Classes
{
    public class Tantargyfelosztas
    {
        public int HivID { get; set; }
        public int PedagogusID { get; set; }
        public int TantargyID { get; set; }
        public int OsztalyID { get; set; }
        public int CsoportID { get; set; }
        public double Oraszam { get; set; }
        public bool Aktiv { get; set; }

        public Tantargyfelosztas()
        {

        }

        public Tantargyfelosztas(Tantargyfelosztas eredeti)
        {
            this.HivID = eredeti.HivID;
            this.PedagogusID = eredeti.PedagogusID;
            this.TantargyID = eredeti.TantargyID;
            this.OsztalyID = eredeti.OsztalyID;
            this.CsoportID = eredeti.CsoportID;
            this.Oraszam = eredeti.Oraszam;
            this.Aktiv = eredeti.Aktiv;
        }

        public Tantargyfelosztas(int HivID, int PedagogusID, int TantargyID, int OsztalyID, int CsoportID, double oraszam, bool Aktiv)
        {
            this.HivID = HivID;
            this.PedagogusID = PedagogusID;
            this.TantargyID = TantargyID;
            this.OsztalyID = OsztalyID;
            this.CsoportID = CsoportID;
            this.Oraszam = oraszam;
            this.Aktiv = Aktiv;
        }
        //============ FILEKEZELES==============

        public List<Tantargyfelosztas> LoadFromXML(byte[] file)
        {
            MemoryStream stream = new MemoryStream(file);
            List<Tantargyfelosztas> ret = new List<Tantargyfelosztas>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                // With no resolver, external DTDs or entities referenced in the buffer are not
                // fetched.
                reader.XmlResolver = null;
                while (reader.ReadToFollowing("Tantargyfelosztas"))
                {
                    reader.MoveToFirstAttribute();
                    // An empty identifier becomes -1. Text that is not an integer makes int.Parse
                    // throw out of the method, since these attributes are not guarded.
                    if (!reader.Value.Equals("")) HivID = int.Parse(reader.Value);
                    else HivID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) PedagogusID = int.Parse(reader.Value);
                    else PedagogusID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) TantargyID = int.Parse(reader.Value);
                    else TantargyID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) OsztalyID = int.Parse(reader.Value);
                    else OsztalyID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) CsoportID = int.Parse(reader.Value);
                    else CsoportID = -1;
                    reader.MoveToNextAttribute();
                    // A comma is turned into a point before an invariant-culture parse, so both
                    // 2,5 and 2.5 give 2.5. An empty value gives -1.
                    if (!reader.Value.Equals("")) Oraszam = double.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                    else Oraszam = -1;
                    // Without an Aktiv attribute the reader stays on Oraszam, so bool.Parse of a
                    // number such as 4 throws and the assignment counts as active. An empty value
                    // also counts as active.
                    try
                    {
                        reader.MoveToNextAttribute();
                        if (!reader.Value.Equals("")) Aktiv = bool.Parse(reader.Value);
                        else Aktiv = true;
                    }
                    catch
                    {
                        Aktiv = true;
                    }
                    // A new object is added rather than this instance, so entries already in the
                    // list keep their values.
                    ret.Add(new Tantargyfelosztas(HivID, PedagogusID, TantargyID, OsztalyID, CsoportID, Oraszam, Aktiv));
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads g.Tantargyfelosztasok, not this instance, and a null list gives only the root
        /// pair. Oraszam is written with the invariant culture, for example 2.5 with a point, which
        /// the parse above reads back unchanged.
        /// </summary>
        public string SaveToXML(Generator g)
        {
            string ret = "<Tantargyfelosztasok>";
            if (g.Tantargyfelosztasok != null)
            {
                foreach (Tantargyfelosztas tfa in g.Tantargyfelosztasok)
                {
                    XElement node = new XElement("Tantargyfelosztas",
                        new XAttribute("hivID", tfa.HivID.ToString()),
                        new XAttribute("PedagogusID", tfa.PedagogusID.ToString()),
                        new XAttribute("TantargyID", tfa.TantargyID.ToString()),
                        new XAttribute("OsztalyID", tfa.OsztalyID.ToString()),
                        new XAttribute("CsoportID", tfa.CsoportID.ToString()),
                        new XAttribute("Oraszam", tfa.Oraszam.ToString(CultureInfo.InvariantCulture)),
                        new XAttribute("Aktiv", tfa.Aktiv.ToString())
                    );
                    ret = ret + "\n" + node.ToString();
                }
            }
            ret = ret + "\n</Tantargyfelosztasok>";

            return ret;
        }
    }
}
