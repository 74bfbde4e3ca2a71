/*
 * Expands a Lisp list of tagged names into three query strings per name, keeping list order.
 */
using mslisp;
using Mcd;

namespace Engine {
  class ExpandTranslatorDefs : FunctionBase {
    public override object Invoke(object[] args) {
      PCons defs = args[0] as PCons;
      if (defs != null) {
	int len = PCons.length(defs);
	// There are three slots per name, so with two names the array holds six strings and the second
	// name's are at indices 3 to 5.
	string[] exprs = new string[len * 3];
	string rawname;
	int i = 2;
	for (uint j = (uint)len; j > 0; j--) {
	  rawname = defs.hd.ToString();
	  rawname = Tags.StripTag(rawname);
	  defs = defs.tl;
	  exprs[i - 2] = "type " + rawname;
	  exprs[i - 1] = "value " + rawname;
	  exprs[i] = "location " + rawname;
	  i += 3;
	}
	return exprs;
      }
      return null;
    }
  }
}
