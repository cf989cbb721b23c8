/*
 * Describes one timetable slot by day, period and week rotation, together with a room ID, a slot
 * status and two integer priorities. The constructors either copy an existing slot or set the
 * position and status; only the copy constructor carries over HivTeremID and StatuszPrioritas.
 */
using OrarendGenerator.Enums;

namespace OrarendGenerator.Classes
{
    public class OraHely
    {
        public int Nap { get; set; }
        public int Ora { get; set; }
        public int Hetirend { get; set; }
        public int HivTeremID { get; set; }
        public OrarendSzerkesztoOraHelyStatusz OraHelyStatusz { get; set; }

        public int OraHelyPrioritas { get; set; }

        public int StatuszPrioritas { get; set; }

        public OraHely()
        {

        }

        /// <summary>
        /// Copies all seven properties.
        /// </summary>
        public OraHely(OraHely eredeti)
        {
            this.Nap = eredeti.Nap;
            this.Ora = eredeti.Ora;
            this.Hetirend = eredeti.Hetirend;
            this.HivTeremID = eredeti.HivTeremID;
            this.OraHelyPrioritas = eredeti.OraHelyPrioritas;
            this.StatuszPrioritas = eredeti.StatuszPrioritas;
            this.OraHelyStatusz = eredeti.OraHelyStatusz;
        }

        /// <summary>
        /// Status is not set, so it keeps the enum's default value, the one with code 0; Hetirend,
        /// room ID and both priorities are 0.
        /// </summary>
        public OraHely(int Nap, int Ora)
        {
            this.Nap = Nap;
            this.Ora = Ora;
            this.Hetirend = 0;
            this.OraHelyPrioritas = 0;

            this.HivTeremID = 0;
        }

        /// <summary>
        /// StatuszPrioritas is not assigned and stays 0; the room ID is reset to 0.
        /// </summary>
        public OraHely(int Nap, int Ora, int Hetirend, OrarendSzerkesztoOraHelyStatusz statusz)
        {
            this.Nap = Nap;
            this.Ora = Ora;
            this.Hetirend = Hetirend;
            this.OraHelyStatusz = statusz;
            this.OraHelyPrioritas = 0;

            this.HivTeremID = 0;
        }

        /// <summary>
        /// Maps the bool to a status: true gives LehetsegesOra and false gives NemLehetsegesOra.
        /// StatuszPrioritas stays 0.
        /// </summary>
        public OraHely(int Nap, int Ora, int Hetirend, bool lehetoseg)
        {
            this.Nap = Nap;
            this.Ora = Ora;
            this.Hetirend = Hetirend;
            this.OraHelyStatusz = lehetoseg ? OrarendSzerkesztoOraHelyStatusz.LehetsegesOra : OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra;
            this.OraHelyPrioritas = 0;

            this.HivTeremID = 0;
        }
    }
}
