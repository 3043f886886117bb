using Common;

namespace CommonTests
{
    /// <summary>
    /// StringManager.Init refills a static dictionary, so tests run it once, not in parallel.
    /// </summary>
    public static class Locale
    {
        static readonly object gate = new object();
        static bool done;

        public static void Init()
        {
            lock (gate)
            {
                if (!done)
                    StringManager.Init();
                done = true;
            }
        }
    }
}
