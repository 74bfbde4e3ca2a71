// Stand-in for depman, the product's dependency manager: a region's Action.
using System.Collections;

namespace depman {
  public interface Action {
    ICollection GetDefs();
    bool IsUndefine();
    void Release();
  }
}
