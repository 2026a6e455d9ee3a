/*
 * Limits the application to one running instance through a named mutex. Initialize creates or
 * opens the mutex and tries to take ownership without waiting. IsSingleInstance reports whether
 * that succeeded, and Release gives ownership back at exit. The field stays null whenever
 * ownership was not gained, which is what IsSingleInstance tests.
 */
using System;
using System.Threading;

namespace MediaAssistant.Utility
{
    static class SingleInstanceAppChecker
    {
        // GUIDはビルド製品ごとに値を変えておくべき
        static string mutextName = "A86DD3E2-5DDF-497F-B134-C1426D8ED457";
        static Mutex mutex;

        /// <summary>
        /// 排他起動の初期化を行います。
        /// </summary>
        /// <returns>多重起動で無ければtrue</returns>
        public static bool Initialize()
        {
            try
            {
                // If creating or opening the named mutex throws ApplicationException, start-up is
                // treated as a second instance.
                mutex = new Mutex(false, mutextName);
            }
            catch (ApplicationException)
            {
                mutex = null;
                return false;
            }

            // Mutex取得が出来ない場合は起動済みアプリケーションがある
            bool acquired;
            try
            {
                // A timeout of 0 tests and returns at once; false means another process holds the
                // mutex.
                acquired = mutex.WaitOne(0, false);
            }
            catch (AbandonedMutexException)
            {
                // An abandoned mutex means the previous owner ended without releasing it.
                // Ownership still passes to this thread, so it counts as acquired.
                acquired = true;
            }
            if (!acquired)
            {
                mutex.Close();
                mutex = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 多重起動された場合はfalse
        /// </summary>
        public static bool IsSingleInstance() => mutex != null;

        /// <summary>
        /// アプリケーション終了時にMutexを開放します。（忘れずに呼んでください。）
        /// </summary>
        public static void Release()
        {
            if (mutex == null)
                return;

            // ReleaseMutex must run on the thread that gained ownership in Initialize, otherwise
            // it throws.
            mutex.ReleaseMutex();
            mutex.Close();
        }
    }
}
