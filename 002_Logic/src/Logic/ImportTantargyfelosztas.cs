/*
 * Imports rows of a five-column sheet into the generator after checking the header titles exactly.
 * Each row's teacher, class and group are resolved by name to HivIDs of records already in the
 * generator, a missing Tantargy is created, and Óraszám is parsed as a number. The row then adds
 * one Tantargyfelosztas and one Tanora sharing those IDs. The generator is changed in place and
 * returned, so rows added before a failing row stay in it.
 */
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Exceptions;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Logic
{
    public class ImportTantargyfelosztas
    {
        public static Generator Import(Generator OG, ExcelWorkbook excel)
        {
            Generator generator = new Generator(OG);
            try
            {
                ExcelWorksheet t = excel.Worksheets[1];
                // Titles must match exactly. An empty header cell throws a NullReferenceException
                // from Value.ToString, which the outer catch does not handle.
                if (t.Cells[1, 1].Value.ToString() != "Osztály")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
                if (t.Cells[1, 2].Value.ToString() != "Csoport")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
                if (t.Cells[1, 3].Value.ToString() != "Tantárgy")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
                if (t.Cells[1, 4].Value.ToString() != "Óraszám")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
                if (t.Cells[1, 5].Value.ToString() != "Tanár")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
                for (int i = 2; i <= t.Dimension.End.Row; i++)
                {
                    string Csoport = "";
                    string Osztaly = "";
                    string Tantargy = "";
                    string Oraszam = "";
                    string Tanar = "";
                    // An empty cell has a null Value. The empty catch leaves the field as an empty
                    // string, so the blank checks below can report it.
                    try { Osztaly = t.Cells[i, 1].Value.ToString().Trim(); }
                    catch { }

                    try { Csoport = t.Cells[i, 2].Value.ToString().Trim(); }
                    catch { }

                    try { Tantargy = t.Cells[i, 3].Value.ToString().Trim(); }
                    catch { }

                    try { Oraszam = t.Cells[i, 4].Value.ToString().Trim(); }
                    catch { }

                    try { Tanar = t.Cells[i, 5].Value.ToString().Trim(); }
                    catch { }

                    DateTime tanarszuletes = new DateTime();
                    bool zarojeles = false;
                    int OsztalyID = 0;
                    int CsoportID = 0;
                    int TantargyID = 0;
                    int TanarID = 0;
                    double oraszam = 0;

                    // A parenthesised suffix is split off only when the full cell text is not a
                    // known teacher name. "Name (birth date)" becomes "Name" and the date text,
                    // which Convert.ToDateTime parses with the current culture. The bare name is
                    // what must then exist in the check below.
                    if(OG.Pedagogusok.Where(x => x.Nev == Tanar).Count() == 0)
                    {
                        if (Tanar.Contains("("))
                        {
                            zarojeles = true;
                            string[] dss = Tanar.Split('(');
                            Tanar = dss[0].Trim();
                            dss = dss[1].Split(')');
                            tanarszuletes = Convert.ToDateTime(dss[0].Trim());
                        }
                    }

                    // A row with the first four cells empty ends the import, and later rows are
                    // not read even if they are filled.
                    if (String.IsNullOrEmpty(Osztaly) && String.IsNullOrEmpty(Csoport) && String.IsNullOrEmpty(Tantargy) && String.IsNullOrEmpty(Oraszam))
                        break;

                    if (OG.Pedagogusok.Where(x => x.Nev == Tanar).Count() == 0)
                        throw new AltalanosException("Az alábbi néven nincs pedagógus a rendszerben: " + Tanar);

                    // Either a class or a group is enough. A missing Tantargy or Óraszám stops the
                    // import with the row number.
                    if (String.IsNullOrEmpty(Osztaly) && String.IsNullOrEmpty(Csoport))
                        throw new AltalanosException("Sem osztály, sem csoport nincs megadva a(z) " + i.ToString() + ". sorban.");

                    if (String.IsNullOrEmpty(Tantargy))
                        throw new AltalanosException("Tantárgy nincs megadva a(z) " + i.ToString() + ". sorban.");

                    if (String.IsNullOrEmpty(Oraszam))
                        throw new AltalanosException("Óraszám nincs megadva a(z) " + i.ToString() + ". sorban.");

                    // The current culture is tried first. If it rejects the text, for example
                    // "1.5" under a culture with comma decimals, the invariant culture gives 1.5.
                    // Text that neither culture accepts raises a row-numbered format error.
                    try
                    {
                        oraszam = Convert.ToDouble(Oraszam);
                    }
                    catch
                    {
                        try
                        {
                            oraszam = Convert.ToDouble(Oraszam, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            throw new AltalanosException("Óraszám formátuma rossz a(z) " + i.ToString() + ". sorban.");
                        }

                    }

                    // The "not imported" errors thrown inside keep their message; any other failure
                    // here reports an ambiguous name.
                    try
                    {
                        // With a birth date, the name and date together must pick the teacher;
                        // without one, the name alone must. SingleOrDefault throws on more than
                        // one match, and the general catch turns that into the message asking for
                        // the birth date in parentheses.
                        if (zarojeles)
                        {
                            if (OG.Pedagogusok.Where(x => x.Nev == Tanar && x.SzuletesiDatum == tanarszuletes).Count() == 0)
                                throw new AltalanosException("A(z) " + i.ToString() + " sorban szereplő pedagógus nem került a pedagógusoknál importálásra.");
                            TanarID = OG.Pedagogusok.Where(x => x.Nev == Tanar && x.SzuletesiDatum == tanarszuletes).SingleOrDefault().HivID;
                        }
                        else
                        {
                            if (OG.Pedagogusok.Where(x => x.Nev == Tanar).Count() == 0)
                                throw new AltalanosException("A(z) " + i.ToString() + ". sorban szereplő pedagógus nem került a pedagógusoknál importálásra.");
                            TanarID = OG.Pedagogusok.Where(x => x.Nev == Tanar).SingleOrDefault().HivID;
                        }                                       
                    }
                    catch (AltalanosException)
                    {
                        throw;
                    }
                    catch
                    {
                        throw new AltalanosException("Az alábbi néven több pedagógus is van a rendszerben: " + Tanar + "\r\nKérjük adja meg zárójelek között a pedagógus születési dátumát is az állományban.");
                    }

                    try
                    {
                        if (!String.IsNullOrEmpty(Osztaly))
                        {
                            // Single fails both when no class and when several classes carry the
                            // name, and both cases are reported as not imported. Groups below
                            // follow the same rule.
                            OsztalyID = OG.Osztalyok.Where(x => x.Nev == Osztaly).Single().HivID;
                        }
                    }
                    catch
                    {
                        throw new AltalanosException("A(z) " + i.ToString() + ". sorban szereplő osztály nem került az osztályoknál importálásra.");
                    }

                    try
                    {
                        if (!String.IsNullOrEmpty(Csoport))
                        {
                            CsoportID = OG.Csoportok.Where(x => x.Nev == Csoport).Single().HivID;
                        }
                    }
                    catch
                    {
                        throw new AltalanosException("A(z) " + i.ToString() + ". sorban szereplő csoport nem került a csoportoknál importálásra.");
                    }

                    // A new subject is added to the generator at once, so later rows naming it
                    // take the else branch.
                    if (OG.Tantargyak.Where(x => x.Nev == Tantargy).Count() == 0)
                    {
                        TantargyID = OG.GenerateTantargyId();
                        OG.AddTantargy(new OrarendGenerator.Classes.Tantargy(TantargyID, true, "", Tantargy.Trim()));
                    }
                    else
                    {
                        TantargyID = OG.Tantargyak.Where(x => x.Nev == Tantargy).Single().HivID;
                    }

                    int tf = OG.GenerateTantargyfelosztasokId();
                    // When a group is given, the class ID is passed as 0, so a group wins over a
                    // class: class 3 with group 7 stores class 0 and group 7. Both records get the
                    // same teacher, subject and oraszam, each with its own generated ID.
                    OG.AddTantargyfelosztas(new Tantargyfelosztas(tf, TanarID, TantargyID, CsoportID > 0 ? 0 : OsztalyID, CsoportID, oraszam, true));
                    OG.AddTanora(new Tanora(OG.GenerateTanoraId(), TanarID, TantargyID, CsoportID > 0 ? 0 : OsztalyID, CsoportID > 0 ? CsoportID : 0, new List<int>(), oraszam, false, false, false, 0, false, true));
                }
                return OG;
            }
            catch (AltalanosException ex)
            {
                // Only AltalanosException is rewrapped, keeping just its message. Other exceptions
                // pass through unchanged.
                throw new AltalanosException(ex.Message);
            }
        }
    }
}
