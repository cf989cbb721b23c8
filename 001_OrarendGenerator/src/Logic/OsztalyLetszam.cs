/*
 * Sets each class's Letszam to the number of student assignments whose OsztalyId equals its HivID
 * and returns the same Generator. If the loop throws, a Generator constructed from OG beforehand
 * is returned.
 */
using OrarendGenerator;
using OrarendGenerator.Classes;
using System;
using System.Linq;

namespace Logic
{
    public class OsztalyLetszam
    {
        public static Generator Count(Generator OG)
        {
            Generator TEMP_OG = new Generator(OG);

            try
            {
                foreach (Osztaly i in OG.Osztalyok)
                {
                    // Classes with no matching assignments get 0.
                    i.Letszam = OG.TanuloBesorolasok.Where(x => x.OsztalyId == i.HivID).Count();

                }

                return OG;
            }
            catch (Exception e)
            {
                return TEMP_OG;
            }


        }
    }
}
