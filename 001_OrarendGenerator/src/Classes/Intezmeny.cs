/*
 * Holds an institution's timetable settings (week rotation count, first and last period, first and
 * last day, an automatic flag, four ranked room-priority kinds and a room-generation flag) and
 * moves them to and from a single XML element. SaveToXML writes the attributes in a fixed order,
 * and LoadFromXML reads them back by position rather than by name, so the two methods must keep
 * the same attribute order. Enum values travel as their integer codes and booleans as
 * "True"/"False" text.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using OrarendGenerator.Enums;

namespace OrarendGenerator.Classes
{
    public class Intezmeny
    {
        public int HivID { get; set; }
        public int Hetirend { get; set; }
        public int LegelsoOra { get; set; }
        public int LegutolsoOra { get; set; }
        public int LegelsoNap { get; set; }
        public int LegutolsoNap { get; set; }
        public bool TantargyfelosztasAutomatikus { get; set; }
        public TeremPrioritasTipus PrioritasElsodleges { get; set; }
        public TeremPrioritasTipus PrioritasMasodlagos { get; set; }
        public TeremPrioritasTipus PrioritasHarmadlagos { get; set; }
        public TeremPrioritasTipus PrioritasNegyedleges { get; set; }
        public bool TeremGeneralasMinden { get; set; }

        /// <summary>
        /// Defaults: one week rotation, days 1 to 5, periods 1 to 7, priority order Tantargy,
        /// Pedagogus, Csoport, Osztaly, and both flags true.
        /// </summary>
        public Intezmeny()
        {
            Hetirend = 1;
            LegelsoNap = 1;
            LegutolsoNap = 5;
            LegelsoOra = 1;
            LegutolsoOra = 7;
            TantargyfelosztasAutomatikus = true;
            PrioritasElsodleges = TeremPrioritasTipus.Tantargy;
            PrioritasMasodlagos = TeremPrioritasTipus.Pedagogus;
            PrioritasHarmadlagos = TeremPrioritasTipus.Csoport;
            PrioritasNegyedleges = TeremPrioritasTipus.Osztaly;
            TeremGeneralasMinden = true;
        }

        /// <summary>
        /// Copies every property, HivID included, unlike the positional constructors, which leave
        /// HivID at 0.
        /// </summary>
        public Intezmeny(Intezmeny eredeti)
        {
            this.HivID = eredeti.HivID;
            this.Hetirend = eredeti.Hetirend;
            this.LegelsoOra = eredeti.LegelsoOra;
            this.LegutolsoOra = eredeti.LegutolsoOra;
            this.LegelsoNap = eredeti.LegelsoNap;
            this.LegutolsoNap = eredeti.LegutolsoNap;
            this.TantargyfelosztasAutomatikus = eredeti.TantargyfelosztasAutomatikus;
            this.PrioritasElsodleges = eredeti.PrioritasElsodleges;
            this.PrioritasMasodlagos = eredeti.PrioritasMasodlagos;
            this.PrioritasHarmadlagos = eredeti.PrioritasHarmadlagos;
            this.PrioritasNegyedleges = eredeti.PrioritasNegyedleges;
            this.TeremGeneralasMinden = eredeti.TeremGeneralasMinden;
        }

        /// <summary>
        /// Only the time frame comes from the caller; the flags and priority order get the same
        /// values as the parameterless constructor.
        /// </summary>
        public Intezmeny(int hetirend, int LegelsoOra, int LegutolsoOra, int LegelsoNap, int LegutolsoNap)
        {             
            this.Hetirend = hetirend;
            this.LegelsoOra = LegelsoOra;
            this.LegutolsoOra = LegutolsoOra;
            this.LegelsoNap = LegelsoNap;
            this.LegutolsoNap = LegutolsoNap;
            TantargyfelosztasAutomatikus = true;
            PrioritasElsodleges = TeremPrioritasTipus.Tantargy;
            PrioritasMasodlagos = TeremPrioritasTipus.Pedagogus;
            PrioritasHarmadlagos = TeremPrioritasTipus.Csoport;
            PrioritasNegyedleges = TeremPrioritasTipus.Osztaly;
            this.TeremGeneralasMinden = true;
        }

        public Intezmeny(int hetirend, int LegelsoOra, int LegutolsoOra, int LegelsoNap, int LegutolsoNap, bool TantargyfelosztasAutomatikus, int PrioritasElsodleges, int PrioritasMasodlagos, int PrioritasHarmadlagos, int PrioritasNegyedleges, bool TeremGeneralasMinden)
        {
            this.Hetirend = hetirend;
            this.LegelsoOra = LegelsoOra;
            this.LegutolsoOra = LegutolsoOra;
            this.LegelsoNap = LegelsoNap;
            this.LegutolsoNap = LegutolsoNap;
            this.TantargyfelosztasAutomatikus = TantargyfelosztasAutomatikus;

            // The integer codes are cast without a range check, so a number with no matching enum
            // member is stored as is.
            this.PrioritasElsodleges = (TeremPrioritasTipus)PrioritasElsodleges;
            this.PrioritasMasodlagos = (TeremPrioritasTipus)PrioritasMasodlagos;
            this.PrioritasHarmadlagos = (TeremPrioritasTipus)PrioritasHarmadlagos;
            this.PrioritasNegyedleges = (TeremPrioritasTipus)PrioritasNegyedleges;
            this.TeremGeneralasMinden = TeremGeneralasMinden;
        }

        /// <summary>
        /// Reads positionally: the first attribute of an Intezmeny element goes to Hetirend, the
        /// next to LegelsoOra, and so on in SaveToXML's order. The parsed values are also written
        /// into this instance's own properties as a side effect before a new object is built from
        /// them. If the input has no Intezmeny element, a default-constructed instance is returned;
        /// if it has several, the last one wins. HivID is never read, so the result always has
        /// HivID 0.
        /// </summary>
        public Intezmeny LoadFromXML(byte[] file)
        {
            MemoryStream xmlStream = new MemoryStream(file);
            Intezmeny intezmeny = new Intezmeny();
            using (XmlTextReader reader = new XmlTextReader(xmlStream))
            {
                // With no resolver set, references to external resources such as DTDs are not
                // fetched while reading.
                reader.XmlResolver = null;
                while (reader.ReadToFollowing("Intezmeny"))
                {
                    reader.MoveToFirstAttribute();
                    // An empty attribute gives a fallback: Hetirend 0, periods and days -1, the
                    // automatic flag true. Loading the empty "<Intezmeny></Intezmeny>" from
                    // SaveToXML leaves the reader on the element, whose Value is empty, so every
                    // field takes its fallback.
                    if (!reader.Value.Equals(""))
                    {
                        // Int32.Parse throws on non-numeric text and that exception is not caught
                        // here, so one bad attribute aborts the whole load.
                        Hetirend = Int32.Parse(reader.Value);
                    }
                    else
                    {
                        Hetirend = 0;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        LegelsoOra = int.Parse(reader.Value);
                    }
                    else
                    {
                        LegelsoOra = -1;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        LegutolsoOra = int.Parse(reader.Value);
                    }
                    else
                    {
                        LegutolsoOra = -1;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        LegelsoNap = int.Parse(reader.Value);
                    }
                    else
                    {
                        LegelsoNap = -1;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        LegutolsoNap = int.Parse(reader.Value);
                    }
                    else
                    {
                        LegutolsoNap = -1;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        TantargyfelosztasAutomatikus = bool.Parse(reader.Value);
                    }
                    else
                    {
                        TantargyfelosztasAutomatikus = true;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        PrioritasElsodleges = (TeremPrioritasTipus)int.Parse(reader.Value);
                    }
                    else
                    {
                        // The fallback for each of the four priorities is Tantargy, not the
                        // Tantargy, Pedagogus, Csoport, Osztaly order the parameterless
                        // constructor uses.
                        PrioritasElsodleges = TeremPrioritasTipus.Tantargy;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        PrioritasMasodlagos = (TeremPrioritasTipus)int.Parse(reader.Value);
                    }
                    else
                    {
                        PrioritasMasodlagos = TeremPrioritasTipus.Tantargy;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        PrioritasHarmadlagos = (TeremPrioritasTipus)int.Parse(reader.Value);
                    }
                    else
                    {
                        PrioritasHarmadlagos = TeremPrioritasTipus.Tantargy;
                    }
                    reader.MoveToNextAttribute();
                    if (!reader.Value.Equals(""))
                    {
                        PrioritasNegyedleges = (TeremPrioritasTipus)int.Parse(reader.Value);
                    }
                    else
                    {
                        PrioritasNegyedleges = TeremPrioritasTipus.Tantargy;
                    }
                    // If the element lacks this last attribute, MoveToNextAttribute returns false
                    // and the reader stays on the previous attribute; for example a priority value
                    // "3" then reaches bool.Parse, throws FormatException, and the catch falls
                    // back to true.
                    try
                    {
                        reader.MoveToNextAttribute();
                        if (!reader.Value.Equals(""))
                        {
                            TeremGeneralasMinden = bool.Parse(reader.Value);
                        }
                        else
                        {
                            TeremGeneralasMinden = true;
                        }
                    }
                    catch
                    {
                        TeremGeneralasMinden = true;
                    }
                    // Rebuilt through the 11-argument constructor, so the priorities go enum to
                    // int and back to enum unchanged.
                    intezmeny = new Intezmeny(Hetirend, LegelsoOra, LegutolsoOra, LegelsoNap, LegutolsoNap, TantargyfelosztasAutomatikus, (int)PrioritasElsodleges, (int)PrioritasMasodlagos, (int)PrioritasHarmadlagos, (int)PrioritasNegyedleges, TeremGeneralasMinden);
                }
            }
            return intezmeny;
        }

        /// <summary>
        /// Serializes g.Intezmeny, not this instance; this object's own values play no part.
        /// </summary>
        public string SaveToXML(Generator g)
        {
            if (g.Intezmeny != null)
            {
                // Attribute order here is the contract LoadFromXML relies on; reordering,
                // inserting or removing an attribute shifts every later field on load. The first
                // attribute is named HetirendekSzama but holds Hetirend.
                XElement x = new XElement("Intezmeny"
                                , new XAttribute("HetirendekSzama", g.Intezmeny.Hetirend.ToString()), new XAttribute("LegelsoOra", g.Intezmeny.LegelsoOra.ToString()), new XAttribute("LegutolsoOra", g.Intezmeny.LegutolsoOra.ToString()),
                                            new XAttribute("LegelsoNap", g.Intezmeny.LegelsoNap.ToString()), new XAttribute("LegutolsoNap", g.Intezmeny.LegutolsoNap.ToString()),
                                                new XAttribute("TantargyfelosztasAutomatikus", g.Intezmeny.TantargyfelosztasAutomatikus.ToString()), new XAttribute("PrioritasElsodleges", ((int)g.Intezmeny.PrioritasElsodleges).ToString()), new XAttribute("PrioritasMasodlagos", ((int)g.Intezmeny.PrioritasMasodlagos).ToString()), new XAttribute("PrioritasHarmadlagos", ((int)g.Intezmeny.PrioritasHarmadlagos).ToString()), new XAttribute("PrioritasNegyedleges", ((int)g.Intezmeny.PrioritasNegyedleges).ToString()), new XAttribute("TeremGeneralasMinden", g.Intezmeny.TeremGeneralasMinden.ToString())
                                              );
                string result = x.ToString();
                return result;
            }
            else
                return "<Intezmeny></Intezmeny>";
        }    
    }
}
