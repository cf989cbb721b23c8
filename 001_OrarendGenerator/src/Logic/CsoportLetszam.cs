/*
 * Sets each group's Letszam to the number of student assignments whose CsoportId equals its HivID
 * and returns the same Generator. If the loop throws, a Generator constructed from OG beforehand
 * is returned.
 */
using OrarendGenerator;
using OrarendGenerator.Classes;
using System;
using System.Linq;

namespace Logic
{
    public class CsoportLetszam
    {
        public static Generator Count(Generator OG)
        {
            Generator TEMP_OG = new Generator(OG);

            try
            {
                foreach (Csoport j in OG.Csoportok)
                {
                    // Groups with no matching assignments get 0.
                    j.Letszam = OG.TanuloBesorolasok.Where(x => x.CsoportId == j.HivID).Count();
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
