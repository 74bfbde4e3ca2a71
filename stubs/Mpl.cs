// Stand-ins for the host's interfaces to the front end (Mpl.Engine) and its error (Mpl.Run).
using System;
using System.Collections;

namespace Mpl.Engine {
  public interface IEnginePriv {
    int AddAfter(int h, string expr, int lazy);
    int AddBefore(int h, string expr, int lazy);
    void Remove(int h);
    void Update(int h, string expr, int lazy);
    IDictionary GetValueAsync(int h);
    void WaitValue(int h);
    IDictionary GetValueAt(int h, string name);
    IDictionary GetLastAvailable(string name);
    void StartWorker();
    void EnableThreading(bool b);
    void SuspendWorker();
    void WaitEmpty();
    void Unload();
    void AddNotify(int hwnd);
    void RemoveNotify(int hwnd);
    void SetOption(string option, object v);
    object GetOption(string s);
    void RequestEcho(int h, int n);
    void LoadMplFileRec(string path);
    string GetMplModuleName(string path);
  }
  public interface IBuiltin {
    object GetVariable(string name);
    void SetVariable(string name, object value);
    void UnsetVariable(string name);
  }
}

namespace Mpl.Run {
  public class AppException : Exception {
    public uint line, chid;
    public AppException(string msg, uint line, uint chid) : base(msg) {
      this.line = line;
      this.chid = chid;
    }
  }
}
