/*
 * Lets code ask for an action to be run on the main thread.
 */
using System;

namespace MIROVIA.Core
{
    public interface IMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action);
    }
}
