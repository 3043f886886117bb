using System.Collections.Generic;

namespace FormObjects.Tools
{
    /// <summary>
    /// Keeps the changes that are being passed on through the form's bindings. A change of a
    /// property that is still being passed on is not passed on again, so parts that read each
    /// other in a circle stop after one round.
    /// </summary>
    public class ChangeFactory
    {
        private readonly HashSet<(object source, string propertyName)> changes = new HashSet<(object source, string propertyName)>();

        /// <summary>
        /// Returns false when the same change is already being passed on.
        /// </summary>
        public bool Begin(object source, string propertyName)
        {
            return changes.Add((source, propertyName));
        }

        public void End(object source, string propertyName)
        {
            changes.Remove((source, propertyName));
        }

        /// <summary>
        /// Forgets every change, also those left by a step that failed.
        /// </summary>
        public void Clear()
        {
            changes.Clear();
        }
    }
}
