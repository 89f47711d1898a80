/*
 * Empty exception type marking a locked account; adds nothing to Exception.
 */
using System;

namespace MIROVIA.DataAccess.Infra
{
    public class AccountLockedException: Exception
    {
    }
}
