namespace UltraViewEVP.Vos
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Frame rate tables of the cameras.
    /// </summary>
    public static class CameraSettings
    {
        /// <summary>
        /// Number of frame skips each table holds: SVC8 and SVC16 for Spectrocera encoders
        /// (low latency or not), AXIS for Axis cameras.
        /// </summary>
        private static readonly Dictionary<string, int> TableSkips = new Dictionary<string, int>
        {
            { "SVC8", 8 },
            { "SVC16", 16 },
            { "AXIS", 30 }
        };

        /// <summary>
        /// Gets the frame rate of a table for a frame skip: the nominal rate divided by one more
        /// than the skip, to two decimals.
        /// </summary>
        /// <param name="table">The table: SVC8, SVC16 or AXIS.</param>
        /// <param name="skip">Frames skipped after each frame sent.</param>
        /// <param name="nominalFps">The camera's whole nominal rate, such as 30 or 25.</param>
        /// <returns>The frame rate, or 0 when the table has no such entry.</returns>
        public static double RetrieveFrameRate(string table, int skip, double nominalFps)
        {
            int skips;
            if (!TableSkips.TryGetValue(table, out skips) || skip < 0 || skip >= skips)
            {
                return 0;
            }

            return Math.Round(nominalFps / (skip + 1), 2);
        }
    }
}
