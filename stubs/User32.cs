// Stand-in for the Windows message queue: PostMessage keeps each message, which the host reads.
using System.Collections.Concurrent;

public class User32 {
  public static ConcurrentQueue<(int hwnd, int h, int n)> posted = new();
  /// <summary>
  /// Unlike the Windows PostMessage, this never fails and no window gets the message; it only stays
  /// in posted.
  /// </summary>
  public static void PostMessage(int hwnd, int h, int n) {
    posted.Enqueue((hwnd, h, n));
  }
}
