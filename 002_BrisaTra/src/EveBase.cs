/*
 * Treats a value as usable when it is neither null nor DBNull.
 */
using System;
using System.Data.Odbc;

namespace BrisaTra
{
    public class EveBase : WithError
    {
        public static Boolean IsValid(Object o)
        {
            return null != o && DBNull.Value != o;
        }
    }
}
