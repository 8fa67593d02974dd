/*
 * Keeps the full state of one castle as a mutable struct of integer fields, filled in one call by
 * Set, beside an enum of flag colours. Set copies its arguments into the matching fields, resets
 * the eight improvement counters and their previous values to zero, and builds Borders from the
 * first four entries of its array. Because CastleData is a struct, Set changes only the variable
 * it runs on, though copies of that variable still share one Borders array.
 */
namespace SyreRix
{
    public struct CastleData
    {
        public int Id;
        public int CurrentFlag;
        public int CurrentRuler;
        public int CurrentGovernor;
        public int CurrentType;
        public int Generals;
        public int Gold;
        public int Food;
        public int FoodPrice;
        public int ArmyPrice;
        public int ForHire;
        public int Industry;
        public int Agriculture;
        public int Arts;
        public int Police;
        public int Population;
        public int Special;
        public int Army;
        public int Foot;
        public int Horse;
        public int Bow;
        public int Training;
        public int Morale;
        public int ImproveIndustry;
        public int ImproveAgriculture;
        public int ImproveArts;
        public int ImprovePolice;
        public int ImproveIndustryPrev;
        public int ImproveAgriculturePrev;
        public int ImproveArtsPrev;
        public int ImprovePolicePrev;
        /// <summary>
        /// Sized to the incoming array's length, but only indexes 0 to 3 are filled, so a longer
        /// array leaves its extra slots at 0.
        /// </summary>
        public int[] Borders;

        public void Set(
            int i,
            int nCurrentFlag,
            int nCurrentRuler,
            int cg,
            int ct,
            int ge,
            int go,
            int fo,
            int fp,
            int ap,
            int fh,
            int ind,
            int ag,
            int at,
            int po,
            int pp,
            int sp,
            int ar,
            int ft,
            int hr,
            int bw,
            int tr,
            int mo,
            int[] bo)
        {
            Id = i;
            CurrentFlag = nCurrentFlag;
            CurrentRuler = nCurrentRuler;
            CurrentGovernor = cg;
            CurrentType = ct;
            Generals = ge;
            Gold = go;
            Food = fo;
            FoodPrice = fp;
            ArmyPrice = ap;
            ForHire = fh;
            Industry = ind;
            Agriculture = ag;
            Arts = at;
            Police = po;
            Population = pp;
            Special = sp;
            Army = ar;
            Foot = ft;
            Horse = hr;
            Bow = bw;
            Training = tr;
            Morale = mo;
            ImproveIndustry = 0;
            ImproveAgriculture = 0;
            ImproveArts = 0;
            ImprovePolice = 0;
            ImproveIndustryPrev = 0;
            ImproveAgriculturePrev = 0;
            ImproveArtsPrev = 0;
            ImprovePolicePrev = 0;
            // A new array keeps the struct from sharing the caller's array; an array shorter than
            // four throws IndexOutOfRangeException in the copies below.
            Borders = new int[bo.Length];
            Borders[0] = bo[0];
            Borders[1] = bo[1];
            Borders[2] = bo[2];
            Borders[3] = bo[3];
        }
    }

    /// <summary>
    /// NoFlag is 0 and the colours run from 1 (RedFlag) to 8 (BlackFlag).
    /// </summary>
    public enum Flag
    {
        NoFlag,
        RedFlag,
        GreenFlag,
        BlueFlag,
        YellowFlag,
        CyanFlag,
        MagentaFlag,
        WhiteFlag,
        BlackFlag
    };
}
