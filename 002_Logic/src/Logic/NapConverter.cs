/*
 * Maps the day names Hétfő to Szombat onto 1 to 6 and back, so both directions agree on these six
 * values.
 */
using System;

namespace Logic
{
    public class NapConverter
    {
        public static int Convert(string nap)
        {
            switch(nap)
            {
                case "Hétfő":
                    return 1;
                case "Kedd":
                    return 2;
                case "Szerda":
                    return 3;
                case "Csütörtök":
                    return 4;
                case "Péntek":
                    return 5;
                case "Szombat":
                    return 6;
            }
            // Any other text, including different case or extra spaces, falls back to 1, the same
            // result as Hétfő.
            return 1;
        }

        public static string Convert(int nap)
        {
            switch(nap)
            {
                case 1:
                    return "Hétfő";
                case 2:
                    return "Kedd";
                case 3:
                    return "Szerda";
                case 4:
                    return "Csütörtök";
                case 5:
                    return "Péntek";
                case 6:
                    return "Szombat";
            }
            // Numbers outside 1 to 6, such as 0 or 7, fall back to Hétfő.
            return "Hétfő";
        }
    }
}
