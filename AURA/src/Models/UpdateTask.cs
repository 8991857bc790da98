/*
 * A progress task whose work is two blocking pauses of 5000 and then 2000 milliseconds on the
 * executing thread; finishing does nothing.
 */
using System;
using System.Threading;
using Aura.Core.Common;

namespace AURA.Models
{
    class UpdateTask : ProgressTask
    {
        protected override void OnExecute()
        {
            try
            {
                Thread.Sleep(5000);
                Thread.Sleep(2000);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnFinished()
        {
        }
    }
}
