/*
 * Represents one scheduled lesson: its teacher, subject, class, group, allowed rooms, weekly hours
 * and placement flags. It also converts lists of lessons to and from XML. LoadFromXML reads the
 * first twelve attributes of each Tanora element by position and Aktiv by name, using this
 * instance's properties as scratch. It then builds a new object from them through the
 * thirteen-argument constructor. SaveToXML writes g.Tanorak in the same order, so reordering its
 * attributes breaks loading. Letszam, TobbOsztaly, OriginalHivID and OriginalHivCsoportID are not
 * written, so after a save and load they hold 0 or false.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Xml;
using System;
using System.Globalization;

namespace OrarendGenerator.Classes
{
    public class Tanora
    {
        public int HivID { get; set; }
        public int HivPedagogusID { get; set; }
        public int HivTantargyID { get; set; }
        public int HivOsztalyID { get; set; }
        public int HivCsoportID { get; set; }
        public List<int> HivTeremIDs { get; set; }
        public double Oraszam { get; set; }
        public bool ElhelyezesTavol { get; set; }
        public bool ElhelyezesKozel { get; set; }
        public bool ElhelyezesDupla { get; set; }
        public int DuplaOraszam { get; set; }
        public int Letszam { get; set; }
        public bool LehetAznap { get; set; }
        public bool TobbOsztaly { get; set; }
        public int OriginalHivID { get; set; }
        public int OriginalHivCsoportID { get; set; }

        public bool Aktiv { get; set; }

        /// <summary>
        /// The original identifiers start at 0, the same value the thirteen-argument constructor
        /// sets.
        /// </summary>
        public Tanora()
        {
            OriginalHivID = 0;
            OriginalHivCsoportID = 0;
        }

        /// <summary>
        /// Copies every property. The room list is rebuilt item by item, so editing the copy's list
        /// leaves the source untouched, and a null source list becomes an empty one.
        /// </summary>
        public Tanora(Tanora eredeti)
        {
            this.HivID = eredeti.HivID;
            this.Oraszam = eredeti.Oraszam;
            this.DuplaOraszam = eredeti.DuplaOraszam;
            this.ElhelyezesDupla = eredeti.ElhelyezesDupla;
            this.ElhelyezesKozel = eredeti.ElhelyezesKozel;
            this.ElhelyezesTavol = eredeti.ElhelyezesTavol;
            this.HivCsoportID = eredeti.HivCsoportID;
            this.HivOsztalyID = eredeti.HivOsztalyID;
            this.HivPedagogusID = eredeti.HivPedagogusID;
            this.HivTantargyID = eredeti.HivTantargyID;
            this.Letszam = eredeti.Letszam;
            this.LehetAznap = eredeti.LehetAznap;
            this.TobbOsztaly = eredeti.TobbOsztaly;
            this.OriginalHivID = eredeti.OriginalHivID;
            this.OriginalHivCsoportID = eredeti.OriginalHivCsoportID;
            this.Aktiv = eredeti.Aktiv;
            List<int> temp = new List<int>();
            if (eredeti.HivTeremIDs != null)
            {
                foreach (int i in eredeti.HivTeremIDs)
                {
                    temp.Add(i);
                }
            }
            this.HivTeremIDs = temp;
        }

        /// <summary>
        /// Stores TeremIDs by reference, so the caller's list and this lesson share one list.
        /// Letszam and TobbOsztaly keep their defaults, and both original identifiers are set to 0.
        /// </summary>
        public Tanora(int HivID, int PedagogusID, int TantargyID, int OsztalyID, int CsoportID, List<int> TeremIDs, double oraszam, bool ElhelyezesDupla, bool ElhelyezesKozel, bool ElhelyezesTavol, int DuplaOraszam, bool LehetAznap, bool Aktiv)
        {
            this.HivID = HivID;
            this.HivPedagogusID = PedagogusID;
            this.HivTantargyID = TantargyID;
            this.HivOsztalyID = OsztalyID;
            this.HivCsoportID = CsoportID;
            this.HivTeremIDs = TeremIDs;
            this.Oraszam = oraszam;
            this.ElhelyezesDupla = ElhelyezesDupla;
            this.DuplaOraszam = DuplaOraszam;
            this.ElhelyezesKozel = ElhelyezesKozel;
            this.ElhelyezesTavol = ElhelyezesTavol;
            this.LehetAznap = LehetAznap;
            this.Aktiv = Aktiv;
            this.OriginalHivID = 0;
            this.OriginalHivCsoportID = 0;
        }

        /// <summary>
        /// Works like the previous constructor but also records the original identifier pair
        /// instead of zeroing it. TeremIDs is shared by reference here as well.
        /// </summary>
        public Tanora(int HivID, int PedagogusID, int TantargyID, int OsztalyID, int CsoportID, List<int> TeremIDs, double oraszam, bool ElhelyezesDupla, bool ElhelyezesKozel, bool ElhelyezesTavol, int DuplaOraszam, bool LehetAznap, bool Aktiv, int OriginalHivID, int OriginalHivCsoportID)
        {
            this.HivID = HivID;
            this.HivPedagogusID = PedagogusID;
            this.HivTantargyID = TantargyID;
            this.HivOsztalyID = OsztalyID;
            this.HivCsoportID = CsoportID;
            this.HivTeremIDs = TeremIDs;
            this.Oraszam = oraszam;
            this.ElhelyezesDupla = ElhelyezesDupla;
            this.DuplaOraszam = DuplaOraszam;
            this.ElhelyezesKozel = ElhelyezesKozel;
            this.ElhelyezesTavol = ElhelyezesTavol;
            this.LehetAznap = LehetAznap;
            this.Aktiv = Aktiv;
            this.OriginalHivID = OriginalHivID;
            this.OriginalHivCsoportID = OriginalHivCsoportID;
        }

        //============ FILEKEZELES==============

        public List<Tanora> LoadFromXML(byte[] file)
        {
            MemoryStream stream = new MemoryStream(file);
            List<Tanora> ret = new List<Tanora>();
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                // With no resolver, external DTDs or entities in the buffer are not fetched.
                reader.XmlResolver = null;
                while (reader.ReadToFollowing("Tanora"))
                {
                    reader.MoveToFirstAttribute();
                    if (!reader.Value.Equals("")) this.HivID = int.Parse(reader.Value);
                    else this.HivID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.HivPedagogusID = int.Parse(reader.Value);
                    else this.HivPedagogusID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.HivTantargyID = int.Parse(reader.Value);
                    else this.HivTantargyID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.HivOsztalyID = int.Parse(reader.Value);
                    else this.HivOsztalyID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.HivCsoportID = int.Parse(reader.Value);
                    else this.HivCsoportID = -1;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        // A comma-separated value such as "3,7" becomes the list [3, 7]. Each
                        // element gets a new list, either from ToList or from the empty branch, so
                        // the lessons loaded here do not share a room list with each other.
                        this.HivTeremIDs = reader.Value.Split(',').Select<string, int>(x => int.Parse(x)).ToList<int>();
                    }
                    else this.HivTeremIDs = new List<int>();

                    reader.MoveToNextAttribute();
                    // Oraszam is a double, so fractional weekly hours such as 1.5 are allowed,
                    // written with a point and read with a point or a comma. An empty value gives -1.
                    if (!reader.Value.Equals("")) this.Oraszam = double.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                    else this.Oraszam = -1f;
                    reader.MoveToNextAttribute();
                    // An empty flag counts as false. bool.Parse accepts True or False in any
                    // letter case and throws on any other text.
                    if (!reader.Value.Equals("")) this.ElhelyezesTavol = bool.Parse(reader.Value);
                    else this.ElhelyezesTavol = false;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.ElhelyezesKozel = bool.Parse(reader.Value);
                    else this.ElhelyezesKozel = false;
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) this.ElhelyezesDupla = bool.Parse(reader.Value);
                    else this.ElhelyezesDupla = false;
                    // If DuplaOraszam is absent, the failed move leaves the reader on
                    // ElhelyezesDupla, and its True or False text makes int.Parse throw. The
                    // fallback then derives the count from Oraszam: with the double flag set and
                    // Oraszam 5, Math.Floor(2.5) gives 2; with Oraszam 1.5 it gives 0.
                    try
                    {
                        reader.MoveToNextAttribute();
                        if (!reader.Value.Equals("")) this.DuplaOraszam = int.Parse(reader.Value);
                        else this.DuplaOraszam = 0;
                    }
                    catch
                    {
                        if(this.ElhelyezesDupla) this.DuplaOraszam = (int)Math.Floor(this.Oraszam / 2.0);
                        else this.DuplaOraszam = 0;
                    }
                    // When DuplaOraszam is present but LehetAznap is not, the reader stays on that
                    // number. bool.Parse then throws, and the flag defaults to false.
                    try
                    {
                        reader.MoveToNextAttribute();
                        if (!reader.Value.Equals("")) this.LehetAznap = bool.Parse(reader.Value);
                        else this.LehetAznap = false;
                    }
                    catch
                    {
                        this.LehetAznap = false;
                    }

                    // Aktiv is looked up by name. If it is missing, the reader does not move, and
                    // the Name check stops the previous attribute's value from being used, so the
                    // lesson counts as active.
                    try
                    {
                        reader.MoveToAttribute("Aktiv");
                        if (!reader.Value.Equals("") && reader.Name.Equals("Aktiv")) this.Aktiv = bool.Parse(reader.Value);
                        else this.Aktiv = true;
                    }
                    catch
                    {
                        this.Aktiv = true;
                    }
                   
                    // Each element produces a new object, so earlier entries stay unchanged when
                    // the scratch properties are overwritten by the next element.
                    ret.Add(new Tanora(HivID, HivPedagogusID, HivTantargyID, HivOsztalyID, HivCsoportID, HivTeremIDs, Oraszam, ElhelyezesDupla, ElhelyezesKozel, ElhelyezesTavol, DuplaOraszam, LehetAznap, Aktiv));
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads g.Tanorak, not this instance. An empty room list is written as an empty TeremIDs
        /// string, which LoadFromXML turns back into an empty list.
        /// </summary>
        public string SaveToXML(Generator g)
        {
            string ret = "<Tanorak>";
            if (g.Tanorak != null)
            {
                foreach (Tanora ot in g.Tanorak)
                {
                    // Oraszam is written with the invariant culture, so 1.5 stays 1.5 on any
                    // machine. The ElhelyezesKözel spelling does not affect loading, which reads
                    // that slot by position.
                    XElement node = new XElement("Tanora",
                        new XAttribute("hivID", ot.HivID.ToString()),
                        new XAttribute("PedagogusID", ot.HivPedagogusID.ToString()),
                        new XAttribute("TantargyID", ot.HivTantargyID.ToString()),
                        new XAttribute("OsztalyID", ot.HivOsztalyID.ToString()),
                        new XAttribute("CsoportID", ot.HivCsoportID.ToString()),
                        new XAttribute("TeremIDs", ot.HivTeremIDs.Count > 0 ? String.Join(",", ot.HivTeremIDs.Select(n => n.ToString()).ToArray()) : ""),
                        new XAttribute("Oraszam", ot.Oraszam.ToString(CultureInfo.InvariantCulture)),
                        new XAttribute("ElhelyezesTavol", ot.ElhelyezesTavol.ToString()),
                        new XAttribute("ElhelyezesKözel", ot.ElhelyezesKozel.ToString()),
                        new XAttribute("ElhelyezesDupla", ot.ElhelyezesDupla.ToString()),
                        new XAttribute("DuplaOraszam", ot.DuplaOraszam.ToString()),
                        new XAttribute("LehetAznap", ot.LehetAznap.ToString()),
                        new XAttribute("Aktiv", ot.Aktiv.ToString())
                    );
                    ret = ret + "\n" + node.ToString();
                }
            }
            ret = ret + "\n</Tanorak>";

            return ret;
        }
    }
}
