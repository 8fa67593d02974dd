/*
 * Holds one general's name, id, flag, status, location and six abilities, plus attack and defence
 * modifiers for foot, horse and arrow troops, all filled at once by Set.
 */
namespace SyreRix
{
    public struct GeneralStat
    {
        public int Leadership;
        public int Strength;
        public int Intelligence;
        public int Politics;
        public int Charisma;
        public int Loyalty;
    }

    public struct GeneralData
    {
        public string FirstName;
        public string LastName;
        public int Id;
        public int Flag;
        public int Status;
        public int Location;
        public GeneralStat Stat;
        public float FootAtkModifier;
        public float FootDefModifier;
        public float HorseAtkModifier;
        public float HorseDefModifier;
        public float ArrowAtkModifier;
        public float ArrowDefModifier;
        public int Secret;

        /// <summary>
        /// The parameters le to loy go into a newly created Stat in the order leadership, strength,
        /// intelligence, politics, charisma, loyalty; the six modifier parameters are ints widened
        /// to float, so Set can only store whole-number modifiers.
        /// </summary>
        public void Set(string fn, string ln, int i, int fl, int st, int lo, int le, int str, int inte, int po, int ch, int loy, int fam, int fdm, int ham, int hdm, int aam, int adm, int sec)
        {
            FirstName = fn;
            LastName = ln;
            Id = i;
            Flag = fl;
            Status = st;
            Location = lo;
            Stat = new GeneralStat();
            Stat.Leadership = le;
            Stat.Strength = str;
            Stat.Intelligence = inte;
            Stat.Politics = po;
            Stat.Charisma = ch;
            Stat.Loyalty = loy;
            FootAtkModifier = fam;
            FootDefModifier = fdm;
            HorseAtkModifier = ham;
            HorseDefModifier = hdm;
            ArrowAtkModifier = aam;
            ArrowDefModifier = adm;
            Secret = sec;
        }
    }
}
