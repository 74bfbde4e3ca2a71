/*
 * Stores the unit system in the runtime options and returns it.
 */
using mslisp;
using Mcd;

namespace Engine {
  class UpdateRuntimeOptionsUnitSystem : FunctionBase {
    public override object Invoke(object[] args) {
      UnitSystem us = args[1] as UnitSystem;
      (args[0] as RuntimeOptions).m_unit_system = us;
      return us;
    }
  }
}
