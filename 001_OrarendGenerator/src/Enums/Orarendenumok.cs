namespace OrarendGenerator.Enums
{
    /// <summary>
    /// The values do not follow declaration order: Pedagogus is 2. They are also the int codes of
    /// OrarendiTabla.EntitasTipus, where 1 marks a lesson table whose hours are all placed.
    /// </summary>
    public enum OrarendTipusEnum { Tanora=0, 
        /// <summary>
        /// A lesson table whose hours are all placed.
        /// </summary>
        Ures=1,
        /// <summary>
        /// Ez jelöli a tantárgyat
        /// </summary>
        Tantargy =3,
        Csoport =4,
        Osztaly=5,
        Terem=6,
        /// <summary>
        /// Ez a pedagógus
        /// </summary>
        Pedagogus=2}

    /// <summary>
    /// Deny, Maybe and Limited have the same numbers in every permission enum below, so a value
    /// cast from one enum to another keeps its meaning.
    /// </summary>
    public enum OrarendGeneratorPermission { Deny = 100,
        /// <summary>
        /// Magasabb tevékenység esetén, ez jelöli a magát az órát.
        /// </summary>
        Demand=400,
        /// <summary>
        /// Magasabb tevékenység esetén, időközben kész van az overwrite, tehát addig beszámíthatatlan a pont.
        /// </summary>
        Booked=200,
        Maybe = 300,
        /// <summary>
        /// Magasabb tevékenység esetén, ez jelöli magát az órát.
        /// </summary>
        Limited = 500}

    public enum OrarendGeneratorLessonEnum { Deny = 100,
        /// <summary>
        /// Magasabb tevékenység esetén, ez jelöli a magát az órát.
        /// </summary>
        Limited = 500,Maybe=300,
        /// <summary>
        /// Időközben három tevékenység le van jelölve. (Tehát 200 pont valójában)
        /// </summary>
        Booked = 200}

    public enum OrarendGeneratorNormalEnum { Deny = 100,
        /// <summary>
        /// Magasabb tevékenység esetén, ez jelöli a magát az órát.
        /// </summary>
        Limited = 500,Maybe=300}

    /// <summary>
    /// The smallest set, holding only Deny and Maybe.
    /// </summary>
    public enum OrarendGeneratorGeneralEnum { Deny = 100, Maybe = 300 }


    /// <summary>
    /// A kliens drid nézet egyes verziója
    /// </summary>
    public enum OrarendGeneratorClassEnum {
        /// <summary>
        /// Magasabb tevékenység esetén, ez jelöli a magát az órát.
        /// </summary>
        Demand = 400,

        /// <summary>
        /// Magasabb tevékenység esetén, ez jelöli magát az órát.
        /// </summary>
        Limited = 500,
        Deny=100,Maybe=300 }

    /// <summary>
    /// A kliens drid nézet fő típusai
    /// </summary>
    public enum OrarendSzerkesztoEntity
    {
        /// <summary>
        /// The values are spaced by 100, unlike OrarendTipusEnum, so the two enums cannot be cast
        /// into each other.
        /// </summary>
        Terem = 100,
        Osztaly = 200,
        Csoport = 300,
        Pedagogus = 400,
        Tantargy = 500
    }

    /// <summary>
    /// A kliens oldalon magát az órát jelöli meg, ez változhat, mindegyik korlátok szerint rendezve
    /// Emiatt nagya  mozgástér van, nincs hardcoded sorrend, érdemes állandóan ellenőrizni a helyzetet
    /// </summary>
    public enum OrarendSzerkesztoOraHelyStatusz
    {

        /// <summary>
        /// Előszöri érték
        /// </summary>
        NemLehetsegesOra=100,
        /// <summary>
        /// Második érték
        /// </summary>
        LefoglaltOra=200,
        LehetsegesOra=300,
        KotelezoOra=400,
        /// <summary>
        /// Ötödik
        /// </summary>
        KorlatozottanLehetsegesOra1=501,
        /// <summary>
        /// Implicit values follow on from 501, giving 502 to 505.
        /// </summary>
        KorlatozottanLehetsegesOra2,
        KorlatozottanLehetsegesOra3,
        KorlatozottanLehetsegesOra4,
        KorlatozottanLehetsegesOra5,

        VeglegesOra=800,
        /// <summary>
        /// Implicitly 801.
        /// </summary>
        VeglegesenUresOra,

        /// <summary>
        /// Stands for several statuses at once.
        /// </summary>
        Tobbfele=900
    }

    /// <summary>
    /// Starts at 1, so default(TeremPrioritasTipus), which is 0, is not a named member.
    /// </summary>
    public enum TeremPrioritasTipus { Tantargy = 1, Pedagogus = 2, Csoport = 3, Osztaly = 4 }
}
