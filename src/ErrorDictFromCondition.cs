/*
 * Converts a Lisp condition into an error dictionary: a description that is already a dictionary
 * passes through, otherwise its text becomes one AppException listed under the "%errors" key.
 */
using System;
using System.Collections;
using mslisp;
using Mpl.Run;

namespace Engine {
  class ErrorDictFromCondition : FunctionBase {
    public override object Invoke(object[] args) {
      String msg;
      uint chid, lin;
      ArrayList errs;
      Hashtable dict;

      Condition cond = args[0] as Condition;
      object desc = cond.args[0];
      IDictionary cdict = desc as IDictionary;
      if (cdict != null)
	return cdict;

      msg = desc.ToString();
      chid = 0;
      lin = 0;

      // Absent second and third arguments leave the id and line at 0.
      if (cond.args.Length > 1)
	chid = Convert.ToUInt32(cond.args[1].ToString());

      if (cond.args.Length > 2)
	lin = Convert.ToUInt32(cond.args[2].ToString());

      errs = new ArrayList();
      errs.Add(new AppException(msg, lin, chid));
      dict = new Hashtable(1);
      dict["%errors"] = errs;
      return dict;
    }
  }
}
