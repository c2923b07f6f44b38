/*
 * Care package kinds; the trailing Count equals seven, the number of kinds before it.
 */
using System;

namespace RedInvasionLP.Logic.Stage
{
    enum CarePackages
    {
        Money,
        AirStrike,
        Bombardment,
        SpyPlane,
        EMP,
        Experience,
        Random,
        Count
    }
}
