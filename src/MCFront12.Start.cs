/*
 * Init creates an Interpreter, loads the file that find_front12_lisp returns into it, keeps it in
 * m_interpreter and passes it, with m_notify, to init.
 */
using mslisp;

namespace Engine {
  public partial class MCFront12 {
    static Interpreter load_interpreter() {
      Interpreter i = new Interpreter();
      i.load(find_front12_lisp());
      return i;
    }
    static int to_handle(object h) {
      return (int)h;
    }
    // the host calls it after the constructor
    public void Init(string appData) {
      m_interpreter = load_interpreter();
      init(m_interpreter, m_notify, appData);
    }
  }
}
