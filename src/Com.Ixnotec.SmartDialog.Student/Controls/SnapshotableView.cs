/*
 * Snapshot hands the file name to a handler assigned from inside the assembly and returns false
 * when no handler is set.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;

namespace Com.Ixnotec.SmartDialog.Student.Controls {
    public class SnapshotableView : ContentView {
        /// <summary>
        /// Receives the file name, which may be null, and returns the handler's result.
        /// </summary>
        internal Func<string, bool> SnapshotRequested;
        public bool Snapshot(string fileName = null) {
            if (SnapshotRequested != null) {
                return SnapshotRequested(fileName);
            }

            return false;
        }
    }
}
