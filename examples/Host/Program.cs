using System;
using System.Collections;
using Engine;
using Mcd;
using Mpl.Run;

// The host's part: each argument is a region after the one before; prints its value.
class Program {
  static void Main(string[] args) {
    MCCore12 core = new MCCore12();
    MCFront12.Init0(AppContext.BaseDirectory, core);
    MCFront12 front = new MCFront12(core);
    front.Init(AppContext.BaseDirectory);
    front.StartWorker();
    // Handle 0 stands before every region, so the first argument becomes the first region.
    int h = 0;
    foreach (string expr in args) {
      h = front.AddAfter(h, expr, 0);
      IDictionary v = front.GetValueAsync(h);
      // A failed region holds a list of AppException under %errors instead of a %value.
      if (v.Contains("%errors"))
	foreach (AppException e in (IList)v["%errors"])
	  Console.WriteLine(h + ": error: " + e.Message);
      else
	Console.WriteLine(h + ": " + v["%value"]);
    }
  }
}
