// Stand-in for Mcd, the product's core library: the tags of names, the runtime options and the core engine.
namespace Mcd {
  public class Tags {
    // a name's font tag follows its base after '@': x@Arial
    public static string StripFontTag(string s) {
      return s.Split('@')[0];
    }
    public static string StripTag(string s) {
      return StripFontTag(s);
    }
  }
  public class UnitSystem {
  }
  public class RuntimeOptions {
    public UnitSystem m_unit_system;
  }
  public class MCCore12 {
  }
}
