/*
 * Converts a value through factors: value / from factor * to factor, so 10 with factors 1 and 1000
 * gives 10000. A null unit or a zero source factor returns the value unchanged.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
   
    public static class UOMHelper
    {
        public static decimal Convert(decimal value, UnitOfMeasurement from, UnitOfMeasurement to)
        {
            if (from == null || to == null)
            {
                return value;
            }

            if (Math.Abs(from.ConversionFactor) < double.Epsilon)
            {
                return value;
            }

            return value / (decimal)from.ConversionFactor * (decimal)to.ConversionFactor;
        }
    }
}
