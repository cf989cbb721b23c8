/*
 * Holds a room record (id, headcount, active flag, multi-hour flag and counter, name) and converts
 * room lists to and from XML. LoadFromXML reads each Terem element's attributes by position, and
 * SaveToXML writes them in that same order, so the two must stay in step. TobbOraSzam is never
 * written or read, so loaded rooms start it at zero.
 */
using OrarendGenerator.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace OrarendGenerator.Classes
{
    public class Terem
    {
        #region Properties
        public int HivID { get; set; }
        public int Letszam { get; set; }
        public bool Aktiv { get; set; }
        public bool TobbOra { get; set; }

        public int TobbOraSzam { get; set; }
        public string Nev { get; set; }
        #endregion

        #region Constructors
        public Terem() { }


        /// <summary>
        /// Copies all six properties, TobbOraSzam included, unlike loading from XML.
        /// </summary>
        public Terem(Terem eredeti)
        {
            this.HivID = eredeti.HivID;
            this.Letszam = eredeti.Letszam;
            this.Aktiv = eredeti.Aktiv;
            this.TobbOra = eredeti.TobbOra;
            this.Nev = eredeti.Nev;
            TobbOraSzam = eredeti.TobbOraSzam;
        }

        public Terem(int HivID, int letszam, bool aktiv, bool TobbOra, string TeremNev)
        {
            this.HivID = HivID;

            this.Letszam = letszam;
            this.Aktiv = aktiv;
            this.TobbOra = TobbOra;
            this.Nev = TeremNev;
            // The counter always starts at zero here, and LoadFromXML builds every room through
            // this constructor.
            TobbOraSzam = 0;
        }
        #endregion

        #region XML Input-Output Methodos
        /// <summary>
        /// Parses into this instance's own properties before copying them into a new Terem, so the
        /// caller's object is left holding the last room's values. An empty attribute gives -1 for
        /// numbers, false for flags and "" for the name; a non-empty value that fails to parse
        /// throws.
        /// </summary>
        public List<Terem> LoadFromXML (byte[] file)
        {
            MemoryStream ms = new System.IO.MemoryStream(file);
            List<Terem> TeremLista = new List<Terem>();
            using (XmlTextReader reader = new XmlTextReader(ms)) {
                // Stops the reader from fetching external DTDs or entities.
                reader.XmlResolver = null;
                while (reader.ReadToFollowing("Terem")) {
                    // Attributes are taken by position, not name: hivID, aktiv, TeremNev, Letszam,
                    // Tobbora, matching SaveToXML's order.
                    reader.MoveToFirstAttribute();
                    if (!reader.Value.Equals("")) {
                        this.HivID = int.Parse(reader.Value);
                    } else { HivID = -1; }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) {
                        this.Aktiv = bool.Parse(reader.Value);
                    } else { Aktiv = false; }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) {
                        this.Nev = reader.Value;
                    } else { Nev = ""; }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) {
                        this.Letszam = int.Parse(reader.Value);
                    } else { Letszam = -1; }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals("")) {
                        this.TobbOra = bool.Parse(reader.Value);
                    } else { TobbOra = false; }
                    // A fresh object per element keeps list entries from sharing this instance.
                    TeremLista.Add(new Terem(HivID: HivID, letszam: Letszam, aktiv: Aktiv, TobbOra: TobbOra, TeremNev: Nev));
                }
            }
            return TeremLista;
        }

        /// <summary>
        /// Builds the text by concatenation; with a null Termek list the result is just
        /// "&lt;Termek&gt;\n&lt;/Termek&gt;".
        /// </summary>
        public string SaveToXML(Generator g)
        {
            string TeremString = "<Termek>";
            if (g.Termek != null)
            {
                foreach (Terem loopElement in g.Termek)
                {
                    XElement Terem = new XElement("Terem",
                        new XAttribute("hivID", loopElement.HivID.ToString()),
                        new XAttribute("aktiv", loopElement.Aktiv.ToString()),
                        new XAttribute("TeremNev", loopElement.Nev),

                        new XAttribute("Letszam", loopElement.Letszam.ToString()),
                        new XAttribute("Tobbora", loopElement.TobbOra.ToString())
                        );
                    TeremString += "\n" + Terem.ToString();
                }
            }
            TeremString += "\n</Termek>";
            return TeremString;
        }
        #endregion

    }
}
