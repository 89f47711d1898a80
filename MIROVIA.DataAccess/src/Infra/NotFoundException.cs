/*
 * Carries no message or inner exception; callers tell it apart only by its type.
 */
using System;

namespace MIROVIA.DataAccess.Infra
{
    public class NotFoundException : Exception
    {
        public NotFoundException() : base()
        {

        }
    }
}
