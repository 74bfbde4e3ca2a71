// Stand-in for Module1 of the product: fo reads the id that a text writes.
public class Module1 {
  public static uint fo(string s) {
    return uint.Parse(s);
  }
}
