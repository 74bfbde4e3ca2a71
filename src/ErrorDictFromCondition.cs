using System;
using System.Collections;
using mslisp;
using Mpl.Run;

namespace Engine {
  class ErrorDictFromCondition : FunctionBase {
    public override object Invoke(object[] args) {
      String msg;
      object[] largs;
      uint chid, lin;
      ArrayList errs;
      Hashtable dict;

      Condition cond = args[0] as Condition;
      object desc = ((object[])cond.args)[0];
      IDictionary cdict = desc as IDictionary;
      if (cdict != null)
	return cdict;

      msg = desc.ToString();
      chid = 0;
      lin = 0;

      largs = cond.args;
      if (largs.Length > 1)
	chid = global::Module1.fo(largs[1].ToString());

      largs = cond.args;
      if (largs.Length > 2)
	lin = Convert.ToUInt32(largs[2].ToString());

      errs = new ArrayList();
      errs.Add(new AppException(msg, lin, chid));
      dict = new Hashtable(1);
      dict["%errors"] = (object)errs;
      return dict;
    }
  }
}
