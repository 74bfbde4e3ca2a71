/*
 * Parses the string argument as one Lisp expression.
 */
using mslisp;

namespace Engine {
  class TreeFromTag : FunctionBase {
    public override object Invoke(object[] args) {
      return Interpreter.read(new System.IO.StringReader((string)args[0]));
    }
  }
}
