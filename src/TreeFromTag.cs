using mslisp;
using Mcd;

namespace Engine {
  class TreeFromTag : FunctionBase {
  }
}
