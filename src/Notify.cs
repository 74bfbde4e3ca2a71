using System.Collections;

namespace Engine {
  // the windows to notify
  class Notify : ArrayList {
    public void Post(int h, int n) {
      // ToArray iterates a copy, so AddNotify or RemoveNotify during posting can't break the loop.
      foreach (int hwnd in ToArray())
	User32.PostMessage(hwnd, h, n);
    }
  }
}
