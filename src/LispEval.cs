/*
 * Wraps a definitions collection and two Lisp functions as an Action; releasing it runs the
 * finalizer function if one was given.
 */
using System.Collections;
using mslisp;
using depman;

namespace Engine {
  public class LispEval: Action, System.IDisposable {
    ICollection m_defs;
    Function m_func, m_finalizer;

    public LispEval(ICollection defs, Function func, Function finalizer) {
      m_defs = defs;
      m_func = func;
      m_finalizer = finalizer;
    }

    #region Action Members

    public virtual ICollection GetDefs() {
      return m_defs;
    }
    /// <summary>
    /// Always reports a definition, never an undefinition.
    /// </summary>
    public virtual bool IsUndefine() {
      return false;
    }
    /// <summary>
    /// Invokes the finalizer with no arguments; with a null finalizer Release does nothing.
    /// </summary>
    public virtual void Release() {
      Function f = m_finalizer;
      if (f != null) {
	f.Invoke0();
      }
    }

    #endregion
    public override string ToString() {
      return string.Format("{{LispEval: {0}}}", m_func);
    }

    protected virtual void Dispose(bool disposing) {
    }
    public void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }
  }
}
