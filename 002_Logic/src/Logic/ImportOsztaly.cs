/*
 * Adds classes from the first worksheet to a Generator built from the one passed in, after
 * checking four header cells. Each row gets a fresh class id and, when column 8 names a room, a
 * class–room link. Rooms are looked up by name in the Generator, so they must already be present.
 */
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Exceptions;
using System;
using System.Linq;

namespace Logic
{
    public class ImportOsztaly
    {
        public static Generator Import(Generator OG, OfficeOpenXml.ExcelWorkbook excel)
        {
            Generator after = new Generator(OG);
            OfficeOpenXml.ExcelWorksheet ws;

            try
            {
                ws = excel.Worksheets[1];

                if (ws.Cells[1, 1].Value.ToString() != "Osztály neve")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");

                if (ws.Cells[1, 2].Value.ToString() != "Évfolyam neve")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");

                if (ws.Cells[1, 3].Value.ToString() != "Tanév")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");

                if (ws.Cells[1, 8].Value.ToString() != "Osztályterem")
                    throw new AltalanosException("Az importfájl formátuma nem megfelelő!");

                for (int rownum = 2; rownum <= ws.Dimension.End.Row; rownum++)
                {
                    // The id is taken before the class is added so that the room link below can
                    // reuse it.
                    int osztalyid = after.GenerateOsztalyId();
                    int teremid = 0;
                    string evfolyam = ws.Cells[rownum, 2].Value.ToString().Trim();
                    // A "-" grade is stored as "Na".
                    if (evfolyam == "-")
                        evfolyam = "Na";

                    string teremnev = ws.Cells[rownum, 8].Value.ToString().Trim();
                    // "-" means no room. Any other name must match exactly one room, or Single
                    // throws an exception that the AltalanosException handler does not catch.
                    if (teremnev != "-")
                    {
                        teremid = after.Termek.Where(x => x.Nev == teremnev).Single().HivID;
                    }
                    after.AddOsztaly(new Osztaly(osztalyid, true, ws.Cells[rownum, 1].Value.ToString().Trim(), 1, 0, evfolyam));

                    if (teremid != 0)
                        after.AddOsztalyTerem(new OsztalyTerem(after.GenerateOsztalyTermekId(), osztalyid, teremid));
                }
                return after;

            }
            catch (AltalanosException e)
            {
                throw new AltalanosException(e.Message);
            }

        }
    }
}
