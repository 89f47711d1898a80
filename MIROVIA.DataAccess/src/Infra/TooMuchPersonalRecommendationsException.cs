/*
 * Empty exception type for too many personal recommendations; carries no extra data.
 */
using System;

namespace MIROVIA.DataAccess.Infra
{
    public class TooMuchPersonalRecommendationsException: Exception
    {
    }
}
