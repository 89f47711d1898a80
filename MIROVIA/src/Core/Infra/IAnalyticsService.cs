/*
 * Reports exceptions with extra string data, user actions and viewed screens to analytics.
 */
using System;
using System.Collections.Generic;

namespace MIROVIA.Core.Infra
{
    public interface IAnalyticsService
    {
        void SendException(Exception e, IDictionary<string, string> extraInfo);
        void SendAction(string category, string action);
        void SendView(string view);
    }
}
