/*
 * Links existing rooms to classes, groups, teachers and subjects from four named worksheets.
 * Import passes the same Generator through LoadLista once per sheet, and LoadLista adds link
 * records to it directly. In each row, column 1 names the entity and column 2 the room. A link is
 * added only when both resolve and that pair is not yet linked, so importing the same file again
 * adds nothing.
 */
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Exceptions;
using System;
using System.Linq;

namespace Logic
{
    public class ImportTeremKapcsolat
    {
        public static Generator Import(Generator OG, OfficeOpenXml.ExcelWorkbook excel)
        {
            Generator after = new Generator(OG);

            try
            {
                // Any failure other than AltalanosException, such as an empty cell or a bad
                // teacher row, is reported as the generic unreadable-file message.
                after = LoadLista(after, excel.Worksheets["Osztályok"], OrarendGenerator.Enums.OrarendTipusEnum.Osztaly);

                after = LoadLista(after, excel.Worksheets["Csoportok"], OrarendGenerator.Enums.OrarendTipusEnum.Csoport);

                after = LoadLista(after, excel.Worksheets["Pedagógusok"], OrarendGenerator.Enums.OrarendTipusEnum.Pedagogus);

                after = LoadLista(after, excel.Worksheets["Tantárgyak"], OrarendGenerator.Enums.OrarendTipusEnum.Tantargy);

                return after;
            }
            catch (AltalanosException e)
            {
                throw new AltalanosException(e.Message);
            }
            catch
            {
                throw new AltalanosException("Fájl nem olvasható");
            }
        }

        private static Generator LoadLista(Generator OG, OfficeOpenXml.ExcelWorksheet ws, OrarendGenerator.Enums.OrarendTipusEnum tipus)
        {
            for (int rownum = 2; rownum <= ws.Dimension.End.Row; rownum++)
            {
                // Both cells are read for every row from 2 on, so an empty name or room cell
                // throws and stops the import.
                string nev = ws.Cells[rownum, 1].Value.ToString();
                string teremnev = ws.Cells[rownum, 2].Value.ToString();


                int id = 0;
                int teremid = 0;

                // Rooms may share a name; the first one takes the link.
                if (OG.Termek.Where(x => x.Nev == teremnev).Count() > 0)
                    teremid = OG.Termek.Where(x => x.Nev == teremnev).First().HivID;

                // An unknown room skips the row before the entity is looked up, so a malformed
                // teacher name under an unknown room never reaches the parse below.
                if (teremid > 0)
                {

                    switch (tipus)
                    {
                        case OrarendGenerator.Enums.OrarendTipusEnum.Osztaly:
                            // As with groups and subjects, Single throws if two entities share the
                            // name.
                            if (OG.Osztalyok.Where(x => x.Nev == nev).Count() > 0)
                                id = OG.Osztalyok.Where(x => x.Nev == nev).Single().HivID;

                            // Links are added to OG at once, so the Any check also drops a pair
                            // repeated later in the same sheet.
                            if (id > 0 && !OG.OsztalyTermek.Any(x => x.OsztalyID == id && x.TeremID == teremid))
                                OG.AddOsztalyTerem(new OsztalyTerem(OG.GenerateOsztalyTermekId(), id, teremid));

                            break;
                        case OrarendGenerator.Enums.OrarendTipusEnum.Csoport:
                            if (OG.Csoportok.Where(x => x.Nev == nev).Count() > 0)
                                id = OG.Csoportok.Where(x => x.Nev == nev).Single().HivID;

                            if (id > 0 && !OG.CsoportTermek.Any(x => x.CsoportID == id && x.TeremID == teremid))
                                OG.AddCsoportTerem(new CsoportTerem(OG.GenerateCsoportTermekId(), id, teremid));

                            break;
                        case OrarendGenerator.Enums.OrarendTipusEnum.Pedagogus:
                            // The part before '(' is the teacher's name and the bracketed text is
                            // parsed as a date; the parse throws if either part is missing.
                            string tanar = nev.Split('(')[0].Trim();
                            DateTime tanarszuletes = Convert.ToDateTime(nev.Split('(')[1].Split(')')[0].Trim());

                            // A unique name is used as it is. A shared name also needs a matching
                            // birth date, or id stays 0 and no link is made.
                            if (OG.Pedagogusok.Where(x => x.Nev == tanar).Count() == 1)
                                id = OG.Pedagogusok.Where(x => x.Nev == tanar).Single().HivID;
                            else if (OG.Pedagogusok.Where(x => x.Nev == tanar).Count() > 1)
                                id = OG.Pedagogusok.Where(x => x.Nev == tanar && x.SzuletesiDatum == tanarszuletes).SingleOrDefault()?.HivID ?? 0;

                            if (id > 0 && !OG.PedagogusTermek.Any(x => x.PedagogusID == id && x.TeremID == teremid))
                                OG.AddPedagogusTermek(new PedagogusTermek(OG.GeneratePedagogusTermekId(), id, teremid));
                            break;
                        case OrarendGenerator.Enums.OrarendTipusEnum.Tantargy:
                            if (OG.Tantargyak.Where(x => x.Nev == nev).Count() > 0)
                                id = OG.Tantargyak.Where(x => x.Nev == nev).Single().HivID;

                            if (id > 0 && !OG.TantargyTermek.Any(x => x.TantargyID == id && x.TeremID == teremid))
                                OG.AddTantargyTerem(new TantargyTerem(OG.GenerateTantargyTermekId(), id, teremid));
                            break;
                    }
                }
            }

            // Returns the instance it was given, which now holds the new links.
            return OG;
        }
    }
}
