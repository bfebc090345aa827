// Stand-in for LOC of the maker's library TORLATIX.Tech.CS (not served anywhere): the string table
// entries the service dialog reads.
namespace TORLATIX.Tech.CS
{
    public static class LOC
    {
        public static readonly string[] str = new string[204];

        static LOC()
        {
            str[197] = "LaserScanService";  // settings name of the service dialog
            str[198] = "Position";          // section of its window position
            str[199] = "Left";
            str[200] = "Top";
            str[201] = "|";                 // separator of the InitClip parameters
            str[202] = "LaserScanClip";     // section of the clip folder
            str[203] = "Folder";
        }
    }
}
