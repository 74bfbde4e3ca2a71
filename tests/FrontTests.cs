/*
 * Tests the front end by adding regions by handle, after or before another region, and reading
 * each region's result, a dictionary that holds "%value" or "%errors". Each test builds its own
 * front in the order the host uses: Init0, the constructor, then Init. Most results are read
 * through value, which waits for the region first, so they hold whether or not a worker thread is
 * running. Several tests edit or remove a region and check that the regions below it are
 * recomputed.
 */
using System.Collections;
using System.IO;
using Engine;
using Mcd;
using mslisp;
using Mpl.Run;
using Xunit;

public class FrontTests {
  MCFront12 f;

  /// <summary>
  /// xUnit creates a new instance for each test, so each test starts with its own front and no
  /// regions.
  /// </summary>
  public FrontTests() {
    MCCore12 core = new MCCore12();
    MCFront12.Init0("app", core);
    f = new MCFront12(core);
    f.Init("app");
  }
  /// <summary>
  /// WaitValue comes first because GetValueAsync only reports what has been computed so far; key
  /// selects "%value" or another entry such as "%errors".
  /// </summary>
  object value(int h, string key = "%value") {
    f.WaitValue(h);
    return f.GetValueAsync(h)[key];
  }
  /// <summary>
  /// Takes the first AppException in the region's "%errors" list; this fails on a region that has
  /// no errors.
  /// </summary>
  AppException error(int h) {
    return (AppException)((IList)value(h, "%errors"))[0];
  }

  [Fact]
  public void Start() {
    Assert.Equal(3, value(f.AddAfter(0, "(+ 1 2)", 0)));
  }

  [Fact]
  public void ChangesRecomputeTheRegionsBelow() {
    // c reads the nearest x above it: first b's 3, so 3*10 = 30; after the update, 4.5*10 = 45.0
    // as a double; once b is removed, a's 2 gives 20.
    int a = f.AddAfter(0, "(:= x 2)", 0), c = f.AddAfter(a, "(* x 10)", 0);
    int b = f.AddBefore(c, "(:= x 3)", 0);
    Assert.Equal(30, value(c));
    f.Update(b, "(:= x 4.5)", 0);
    Assert.Equal(45.0, value(c));
    f.Remove(b);
    Assert.Equal(20, value(c));
  }

  [Fact]
  public void LazyRegionsAndErrors() {
    f.StartWorker();
    // z is never defined, so a fails; in b, the error call's 3 comes back as line and its "7" as
    // chid, as the last assertion shows.
    int a = f.AddAfter(0, "(:= y (+ z 1))", 0), b = f.AddAfter(a, "(error \"bad\" \"7\" 3)", 0);
    // c is lazy (last argument 1), so it is empty until something waits for it; the failure in a
    // leaves y undefined at c.
    int c = f.AddAfter(b, "y", 1);
    Assert.Empty(f.GetValueAsync(c));
    Assert.Equal("y is undefined", error(c).Message);
    Assert.Equal("z is undefined", error(a).Message);
    Assert.Equal(("bad", 3u, 7u), (error(b).Message, error(b).line, error(b).chid));
  }

  [Fact]
  public void NamesAsARegionSeesThem() {
    // GetValueAt reports the name as region h sees it from the regions above it: nothing at a, so
    // null; a's 1 at b. GetLastAvailable gives the latest definition, b's 2.
    int a = f.AddAfter(0, "(:= x 1)", 0), b = f.AddAfter(a, "(:= x 2)", 0);
    Assert.Null(f.GetValueAt(a, "x"));
    Assert.Equal(1, f.GetValueAt(b, "x")["%value"]);
    Assert.Equal(2, f.GetLastAvailable("x")["%value"]);
  }

  [Fact]
  public void SuspendedWorkerComputesNothingUntilItGoesOn() {
    // While the worker is suspended, WaitEmpty returns with h still empty; StartWorker resumes the
    // worker and 5 appears.
    f.EnableThreading(true);
    f.StartWorker();
    f.SuspendWorker();
    int h = f.AddAfter(0, "5", 0);
    f.WaitEmpty();
    Assert.Empty(f.GetValueAsync(h));
    f.StartWorker();
    f.WaitEmpty();
    Assert.Equal(5, f.GetValueAsync(h)["%value"]);
  }

  [Fact]
  public void EchoIsPostedOnceTheRegionHasAValue() {
    // Window 78 is removed again, so only 77 is notified; the lazy region's echo (hwnd, handle, n)
    // is posted only once value(h) computes it.
    f.AddNotify(77);
    f.AddNotify(78);
    f.RemoveNotify(78);
    int h = f.AddAfter(0, "1", 1);
    f.RequestEcho(h, 5);
    Assert.DoesNotContain((77, h, 5), User32.posted);
    value(h);
    Assert.Contains((77, h, 5), User32.posted);
    Assert.DoesNotContain((78, h, 5), User32.posted);
  }

  [Fact]
  public void Options() {
    UnitSystem us = new UnitSystem();
    f.SetOption("unit-system", us);
    f.SetOption("digits", 5);
    Assert.Same(us, f.GetOption("unit-system"));
    Assert.Equal(5, f.GetOption("digits"));
  }

  [Fact]
  public void MplFileIsLoadedOnce() {
    // The file loads itself, and the nested call does not loop; after the file is rewritten, the
    // second load does nothing, so k still returns 1. The module name is the file name without its
    // extension.
    string p = Path.GetTempPath() + "front12.mpl";
    File.WriteAllText(p, "(iengine/load-mpl-file-rec \"" + p + "\") (define (k) 1)");
    f.LoadMplFileRec(p);
    File.WriteAllText(p, "(define (k) 2)");
    f.LoadMplFileRec(p);
    Assert.Equal(1, value(f.AddAfter(0, "(k)", 0)));
    Assert.Equal("front12", f.GetMplModuleName(p));
  }

  [Fact]
  public void BuiltinVariablesRecomputeTheWorksheet() {
    // A builtin variable acts as a name the regions can read: setting g recomputes h (9+1 = 10,
    // then 1+1 = 2), and unsetting g makes h fail.
    f.SetVariable("g", 9);
    int h = f.AddAfter(0, "(+ g 1)", 0);
    Assert.Equal(10, value(h));
    f.SetVariable("g", 1);
    Assert.Equal(1, f.GetVariable("g"));
    Assert.Equal(2, value(h));
    f.UnsetVariable("g");
    Assert.Equal("g is undefined", error(h).Message);
  }

  [Fact]
  public void UnloadReleasesEveryActionAndStartsAfresh() {
    // Unload clears the "value" entry of the table that (reg 1) gives, and AddAfter returns 1
    // again, so handle numbering starts over.
    Hashtable r = (Hashtable)value(f.AddAfter(f.AddAfter(0, "1", 0), "(reg 1)", 0));
    f.Unload();
    Assert.Null(r["value"]);
    Assert.Equal(1, f.AddAfter(0, "2", 0));
  }

  [Fact]
  public void UpdateAndRemoveReleaseTheAction() {
    int a = f.AddAfter(0, "(:= x 1)", 0), b = f.AddAfter(a, "2", 0);
    // The first table's "action" is a LispEval whose GetDefs lists x, the name a defines; after b
    // is updated and a is removed, both tables lose their "value".
    object[] r = (object[])value(f.AddAfter(b, "(vector (reg 1) (reg 2))", 0));
    Assert.Equal(new object[] { Symbol.intern("x") }, ((LispEval)((Hashtable)r[0])["action"]).GetDefs());
    f.Update(b, "3", 0);
    f.Remove(a);
    Assert.All(r, t => Assert.Null(((Hashtable)t)["value"]));
  }

  [Fact]
  public void BuiltinsFromARegion() {
    // The first two items that scan-bt-sym returns are true; expand-translator-defs drops the font
    // tag and builds three strings from the base name y.
    PCons bt = (PCons)value(f.AddAfter(0, "(front12/scan-bt-sym '(f (mc_Find@Arial x) front12.symbolic))", 0));
    Assert.Equal(new object[] { true, true }, new object[] { bt.hd, bt.tl.hd });
    Assert.Equal(new[] { "type y", "value y", "location y" }, value(f.AddAfter(0, "(front12/expand-translator-defs '(y@Arial))", 0)));
  }
}
