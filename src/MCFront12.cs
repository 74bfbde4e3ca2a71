/*
 * Bridges the engine and builtin interfaces to Lisp procedures held by an interpreter. Init0
 * creates the shared loaded-files table and runs the Lisp "init0" with the core. init registers
 * native helpers under "front12", looks up each "iengine/" and "ibuiltin/" procedure by name, and
 * then calls the Lisp initializer. Each interface method forwards its arguments to the matching
 * cached function, so those calls depend on init having run. The object is marshaled by reference.
 */
using System;
using System.Collections;
using System.IO;
using mslisp;
using Mcd;
using Mpl.Engine;

namespace Engine {
  public partial class MCFront12 : MarshalByRefObject, IEnginePriv, IBuiltin {
    Interpreter m_interpreter;
    MCCore12 m_core;

    /// <summary>
    /// Static and shared by every instance; Init0 replaces it with a new empty table, and both
    /// Init0 and init expose it to Lisp as *loaded-files*.
    /// </summary>
    static Hashtable s_loaded_files;

    // The operational procedures and Lisp functions
    Function m_addafter, m_addbefore, m_remove, m_update, m_get_value_async;
    Function m_wait_value, m_get_value_at, m_get_last_available, m_is_bound_at;
    Function m_enable_threading, m_stop_worker, m_resume_worker, m_suspend_worker; 
    Function m_wait_empty, m_start_worker, m_unload, m_get_option, m_set_option;
    Function m_request_echo, m_load_mpl_file_rec, m_get_mpl_module_name,  m_initialize;
    Notify m_notify;

    Function m_get_variable, m_set_variable, m_unset_variable;

    /// <summary>
    /// Evaluates the name in the interpreter and casts the result, giving null when it is not a
    /// Function.
    /// </summary>
    static Function lispf(Interpreter i, string fname) {
      return i.eval(fname) as Function;
    }

    void init(Interpreter i, Notify notify, string appData) {
      i.set_special("*app-data*", appData);
      i.set_special("*loaded-files*", s_loaded_files);
      // The native helpers are registered first, so they already exist when the Lisp initializer
      // runs at the end of init.
      i.add_function("front12", "scan-bt-sym",
		     new ScanBTSym(i.intern("front12.symbolic")));
      i.add_function("front12", "update-runtime-options-unit-system",
		     new UpdateRuntimeOptionsUnitSystem());
      i.add_function("front12", "expand-translator-defs",
		     new ExpandTranslatorDefs());
      i.add_function("front12", "error-dict-from-condition",
		     new ErrorDictFromCondition());
      i.add_function("front12", "tree-from-tag",
		     new TreeFromTag());
      m_addafter = lispf(i, "iengine/add-after");
      m_addbefore = lispf(i, "iengine/add-before");
      m_remove = lispf(i, "iengine/remove");
      m_update = lispf(i, "iengine/update");
      m_get_value_async = lispf(i, "iengine/get-value-async");
      m_wait_value = lispf(i, "iengine/wait-value");
      m_get_value_at = lispf(i, "iengine/get-value-at");
      m_get_last_available  = lispf(i, "iengine/get-last-available");
      m_is_bound_at = lispf(i, "iengine/is-bound-at");
      m_enable_threading = lispf(i, "iengine/enable-threading");
      m_start_worker = lispf(i, "iengine/start-worker");
      m_stop_worker = lispf(i, "iengine/stop-worker");
      m_resume_worker = lispf(i, "iengine/resume-worker");
      m_suspend_worker = lispf(i, "iengine/suspend-worker");
      m_wait_empty = lispf(i, "iengine/wait-empty");
      m_unload = lispf(i, "iengine/unload");
      m_get_option = lispf(i, "iengine/get-option");
      m_set_option = lispf(i, "iengine/set-option");
      m_request_echo = lispf(i, "iengine/request-echo");
      m_load_mpl_file_rec = lispf(i, "iengine/load-mpl-file-rec");
      m_get_mpl_module_name = lispf(i, "iengine/get-mpl-module-name");
      m_initialize = lispf(i, "iengine/initialize");
      m_get_variable = lispf(i, "ibuiltin/get-variable"); 
      m_set_variable = lispf(i, "ibuiltin/set-variable"); 
      m_unset_variable = lispf(i, "ibuiltin/unset-variable");
      // Runs last, after every procedure has been looked up, and receives the core and this
      // instance's notifier.
      m_initialize.Invoke2(m_core, notify);
    }

    /// <summary>
    /// Keeps only entries whose key text starts with "%"; for keys "%errors" and "x", only
    /// "%errors" is copied.
    /// </summary>
    IDictionary FilterDict(IDictionary d) {
      IDictionary f = new Hashtable();
      foreach (object k in d.Keys) {
	if (k.ToString().StartsWith("%"))
	  f[k] = d[k];
      }
      return f;
    }
    /// <summary>
    /// Returns true only when the file's last write time in UTC is not earlier than that of any
    /// file directly inside the directory; subdirectories are not checked, and an empty directory
    /// yields true.
    /// </summary>
    bool CheckTimestamps(string file, string dir) {
      FileInfo fi1 = new FileInfo(file);
      DateTime t1, t2;
      t2 = fi1.LastWriteTimeUtc;
      DirectoryInfo di = new DirectoryInfo(dir);
      foreach (FileInfo fi in di.GetFiles()) {
	t1 = fi.LastWriteTimeUtc;
	if (DateTime.Compare(t2, t1) < 0)
	  return false;
      }
      return true;
    }

    /// <summary>
    /// Looks for lisp/front12.lisp under the application base directory and then under its parent;
    /// the parent path is returned even if that file is missing too.
    /// </summary>
    static string find_front12_lisp() {
      DirectoryInfo dn = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
      string front12 = Path.Combine(Path.Combine(dn.FullName, "lisp"), "front12.lisp");
      if (!File.Exists(front12))
	front12 = Path.Combine(Path.Combine(dn.Parent.FullName, "lisp"), "front12.lisp");
      return front12;
    }
    /// <summary>
    /// The interpreter and the Lisp functions stay unset until init runs.
    /// </summary>
    public MCFront12(MCCore12 core) {
      m_core = core;
      m_notify = new Notify();
    }
    /// <summary>
    /// Returning null gives the remoted object an unlimited lease, so it stays available while
    /// clients hold proxies.
    /// </summary>
    public override object InitializeLifetimeService() {
      return null;
    }

    /// <summary>
    /// Calling this again discards the previous loaded-files table.
    /// </summary>
    public static void Init0(string appData, MCCore12 core) {
      s_loaded_files = new Hashtable();
      /* initialize global interpreter */
      Interpreter i = load_interpreter();
      i.set_special("*app-data*", appData);
      i.set_special("*loaded-files*", s_loaded_files);
      lispf(i, "init0").Invoke1(core);
    }

    #region IEnginePriv Members

    public virtual int AddAfter(int h, string expr, int lazy) {
      return to_handle(m_addafter.Invoke3(h, expr, lazy));
    }
    public virtual int AddBefore(int h, string expr, int lazy) {
      return to_handle(m_addbefore.Invoke3(h, expr, lazy));
    }
    public virtual void Remove(int h) {
      m_remove.Invoke1(h);
    }
    public virtual void Update(int h, string expr, int lazy) {
      m_update.Invoke3(h, expr, lazy);
    }
    /// <summary>
    /// Only the "%"-prefixed entries of the Lisp result are returned, whereas GetValueAt and
    /// GetLastAvailable return the whole dictionary, or null.
    /// </summary>
    public virtual IDictionary GetValueAsync(int h) {
      IDictionary d =  m_get_value_async.Invoke1(h) as IDictionary;
      return FilterDict(d);
    }
    public virtual void WaitValue(int h) {
      m_wait_value.Invoke1(h);
    }
    public virtual IDictionary GetValueAt(int h, string name) {
      return m_get_value_at.Invoke2(h, name) as IDictionary;
    }
    public virtual IDictionary GetLastAvailable(string name) {
      return m_get_last_available.Invoke1(name) as IDictionary;
    }
    public virtual void StartWorker() {
      m_start_worker.Invoke0();
    }
    public virtual void EnableThreading(bool b) {
      m_enable_threading.Invoke1(b);
    }
    public virtual void SuspendWorker() {
      m_suspend_worker.Invoke0();
    }
    public virtual void WaitEmpty() {
      m_wait_empty.Invoke0();
    }
    /// <summary>
    /// The interpreter reference is dropped only after the Lisp unload procedure has returned.
    /// </summary>
    public virtual void Unload() {
      m_unload.Invoke0();
      /* (clean-up) */
      m_interpreter = null;
    }
    /// <summary>
    /// Changes the same Notify object that init passed to the Lisp initializer.
    /// </summary>
    public virtual void AddNotify(int hwnd) {
      m_notify.Add(hwnd);
    }
    public virtual void RemoveNotify(int hwnd) {
      m_notify.Remove(hwnd);
    }

    public virtual void SetOption(string option, object v) {
      m_set_option.Invoke2(option, v);
    }
    public virtual object GetOption(string s) {
      return m_get_option.Invoke1(s);
    }
    public virtual void RequestEcho(int h, int n) {
      m_request_echo.Invoke2(h, n);
    }

    public virtual void LoadMplFileRec(string path) {
      m_load_mpl_file_rec.Invoke1(path);
    }
    /// <summary>
    /// Gives null when the Lisp result is not a string.
    /// </summary>
    public virtual string GetMplModuleName(string path) {
      return m_get_mpl_module_name.Invoke1(path) as string;
    }
    #endregion

    #region IBuiltin Members
    /// <summary>
    /// Variable access goes through the ibuiltin procedures looked up in init.
    /// </summary>
    public virtual object GetVariable(string name) {
      return m_get_variable.Invoke1(name);
    }
    public virtual void SetVariable(string name, object value) {
      m_set_variable.Invoke2(name, value);
    }
    public virtual void UnsetVariable(string name) {
      m_unset_variable.Invoke1(name);
    }
    #endregion
  }
}
