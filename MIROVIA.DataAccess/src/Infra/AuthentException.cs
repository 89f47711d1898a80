/*
 * Thrown by the login and refresh queries when a response lacks an access token.
 */
using System;

namespace MIROVIA.DataAccess.Infra
{
    public class AuthentException: Exception
    {
    }
}
