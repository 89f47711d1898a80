/*
 * Empty exception type for an already active check-in; adds no data.
 */
using System;

namespace MIROVIA.DataAccess.Infra
{
    public class AlreadyOneActiveCheckinException: Exception
    {
    }
}
