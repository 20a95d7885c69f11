/*
 * Forwards Snapshot calls with a file name to the SnapshotRequested handler, returning false when
 * no handler is assigned.
 */
namespace Com.Ixnotec.Ai.TalkEasy.Controls;

public class SnapshotableView : ContentView
{
    internal Func<string, bool> SnapshotRequested;

    /// <summary>
    /// 屏幕快照，保存到指定文件
    /// </summary>
    /// <param name="fileName">文件全名</param>
    public bool Snapshot(string fileName = null)
    {
        return this.SnapshotRequested != null && SnapshotRequested(fileName);
    }
}
