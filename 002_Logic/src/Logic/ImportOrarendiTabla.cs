/*
 * Applies slot statuses and rooms from a workbook to the timetables already in a Generator. Import
 * runs LoadLista over five named sheets in a fixed order and passes the same Generator through
 * each one, and LoadLista changes OraHely entries in place. Each row gives an entity name, a week
 * schedule, a day, an hour, a status code and an optional room id. A row updates a slot only if
 * every part resolves and falls inside the institution's day and hour bounds; otherwise it is
 * skipped without notice.
 */
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Exceptions;
using System;
using System.Linq;
using System.Text;

namespace Logic
{
    public class ImportOrarendiTabla
    {
        public static Generator Import(Generator OG, OfficeOpenXml.ExcelWorkbook excel)
        {
            Generator after = new Generator(OG);

            try
            {
                // A sheet that fails partway leaves its earlier rows applied to after, but after
                // is then not returned. Any exception other than AltalanosException becomes the
                // generic unreadable-file message.
                after = LoadLista(after, excel.Worksheets["Osztályok"], OrarendGenerator.Enums.OrarendTipusEnum.Osztaly);

                after = LoadLista(after, excel.Worksheets["Csoportok"], OrarendGenerator.Enums.OrarendTipusEnum.Csoport);

                after = LoadLista(after, excel.Worksheets["Pedagógusok"], OrarendGenerator.Enums.OrarendTipusEnum.Pedagogus);

                after = LoadLista(after, excel.Worksheets["Termek"], OrarendGenerator.Enums.OrarendTipusEnum.Terem);

                after = LoadLista(after, excel.Worksheets["Tantárgyak"], OrarendGenerator.Enums.OrarendTipusEnum.Tantargy);

                return after;
            }
            catch(AltalanosException e)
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
                    // An empty cell in any column read here but the room's throws on ToString and
                    // aborts the whole import.
                    for (int rownum = 2; rownum <= ws.Dimension.End.Row; rownum++)
                    {
                        string nev = ws.Cells[rownum, 1].Value.ToString();

                        int id = 0;

                        switch (tipus)
                        {
                            case OrarendGenerator.Enums.OrarendTipusEnum.Osztaly:
                                // Single throws when two classes share the name, so a duplicated
                                // name fails the whole import rather than picking one.
                                if (OG.Osztalyok.Where(x => x.Nev == nev).Count() > 0)
                                    id = OG.Osztalyok.Where(x => x.Nev == nev).Single().HivID;
                                break;
                            case OrarendGenerator.Enums.OrarendTipusEnum.Csoport:
                                if (OG.Csoportok.Where(x => x.Nev == nev).Count() > 0)
                                    id = OG.Csoportok.Where(x => x.Nev == nev).Single().HivID;
                                break;
                            case OrarendGenerator.Enums.OrarendTipusEnum.Pedagogus:
                                // Teacher rows read as "Name (date)". For example, "Name
                                // (1980-05-12)" gives tanar "Name" and a date parsed by
                                // Convert.ToDateTime. A row without parentheses or with an
                                // unparsable date throws.
                                string tanar = nev.Split('(')[0].Trim();
                                DateTime tanarszuletes = Convert.ToDateTime(nev.Split('(')[1].Split(')')[0].Trim());

                                // A unique name is accepted whatever the date. Only for a shared
                                // name must the birth date also match, and no match leaves id at 0
                                // so the row is skipped.
                                if (OG.Pedagogusok.Where(x => x.Nev == tanar).Count() == 1)
                                    id = OG.Pedagogusok.Where(x => x.Nev == tanar).Single().HivID;
                                else if (OG.Pedagogusok.Where(x => x.Nev == tanar).Count() > 1)
                                    id = OG.Pedagogusok.Where(x => x.Nev == tanar && x.SzuletesiDatum == tanarszuletes).SingleOrDefault()?.HivID ?? 0;

                                break;
                            case OrarendGenerator.Enums.OrarendTipusEnum.Tantargy:
                                if (OG.Tantargyak.Where(x => x.Nev == nev).Count() > 0)
                                    id = OG.Tantargyak.Where(x => x.Nev == nev).Single().HivID;
                                break;
                            case OrarendGenerator.Enums.OrarendTipusEnum.Terem:
                                // Rooms may share a name; the first one takes the row.
                                if (OG.Termek.Where(x => x.Nev == nev).Count() > 0)
                                    id = OG.Termek.Where(x => x.Nev == nev).First().HivID;
                                break;
                        }

                        // id stays 0 when the entity is not found, and the row then changes
                        // nothing.
                        if (id > 0)
                        {
                            // Exactly one timetable must exist for the entity id and type; none or
                            // several throws.
                            OrarendiTabla ot = OG.OrarendiTablak.Where(x => x.HivEntitasID == id && x.EntitasTipus == (int)tipus).Single();

                            // Column 2 must name a known week schedule; its Szam is the week
                            // matched against each slot's Hetirend.
                            if (OG.Hetirendek.Where(x => x.Nev == ws.Cells[rownum, 2].Value.ToString()).Count() > 0)
                            {
                                int het = OG.Hetirendek.Where(x => x.Nev == ws.Cells[rownum, 2].Value.ToString()).Single().Szam;
                                int nap = Logic.NapConverter.Convert(ws.Cells[rownum, 3].Value.ToString());

                                // Day and hour bounds are inclusive, and a row outside them is
                                // dropped before its status and room are read.
                                if (nap >= OG.Intezmeny.LegelsoNap && nap <= OG.Intezmeny.LegutolsoNap)
                                {
                                    int ora = Convert.ToInt32(ws.Cells[rownum, 4].Value.ToString());

                                    if (ora >= OG.Intezmeny.LegelsoOra && ora <= OG.Intezmeny.LegutolsoOra)
                                    {
                                        // Column 5 holds the numeric status value, which is cast
                                        // directly to the enum.
                                        OrarendGenerator.Enums.OrarendSzerkesztoOraHelyStatusz status = (OrarendGenerator.Enums.OrarendSzerkesztoOraHelyStatusz)Convert.ToInt32(ws.Cells[rownum, 5].Value.ToString());

                                        int teremid = 0;
                                        // Convert.ToString turns an empty cell into an empty
                                        // string, so a missing room leaves teremid at 0 instead of
                                        // throwing.
                                        if (Convert.ToString(ws.Cells[rownum, 6].Value)!="")
                                        {
                                            teremid = Convert.ToInt32(ws.Cells[rownum, 6].Value.ToString());
                                        }

                                        // Only a single matching slot is updated; zero or several
                                        // matches leave the timetable as it was.
                                        if (ot.OraHelyek.Where(x => x.Nap == nap && x.Ora == ora && x.Hetirend == het).Count() == 1)
                                        {
                                            OraHely oh = ot.OraHelyek.Where(x => x.Nap == nap && x.Ora == ora && x.Hetirend == het).Single();
                                            oh.OraHelyStatusz = status;
                                            oh.HivTeremID = teremid;
                                        }
                                    }
                                }
                            }
                        }
                    }

            return OG;
        }
    }
}
