// Stand-in for mslisp, the product's Lisp runtime: a small interpreter with only what front12 calls.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace mslisp {
  public abstract class Function {
    public abstract object Invoke(object[] args);
    public object Invoke0() {
      return Invoke(new object[0]);
    }
    public object Invoke1(object a) {
      return Invoke(new object[] { a });
    }
    public object Invoke2(object a, object b) {
      return Invoke(new object[] { a, b });
    }
    public object Invoke3(object a, object b, object c) {
      return Invoke(new object[] { a, b, c });
    }
  }
  public abstract class FunctionBase : Function {
  }

  public class PCons {
    public object hd;
    public PCons tl;
    public PCons(object hd, PCons tl) {
      this.hd = hd;
      this.tl = tl;
    }
    public static int length(PCons l) {
      int n = 0;
      for (; l != null; l = l.tl)
	n++;
      return n;
    }
  }

  public class Symbol {
    static ConcurrentDictionary<string, Symbol> s_symbols = new();
    public string name;
    public Symbol @base;
    Symbol(string name) {
      this.name = name;
      @base = this;
    }
    public static Symbol intern(string name) {
      return s_symbols.GetOrAdd(name, n => new Symbol(n));
    }
    public override string ToString() {
      return name;
    }
  }

  public class Condition : Exception {
    public object[] args;
    public Condition(params object[] args) : base(args[0].ToString()) {
      this.args = args;
    }
  }

  public class Interpreter {
    class Prim : FunctionBase {
      Func<object[], object> m_f;
      public Prim(Func<object[], object> f) {
	m_f = f;
      }
      public override object Invoke(object[] args) {
	return m_f(args);
      }
    }

    Hashtable m_globals = new Hashtable();

    void prim(string name, Func<object[], object> f) {
      set_special(name, new Prim(f));
    }
    static PCons list(IList a) {
      PCons l = null;
      for (int k = a.Count; k-- > 0;)
	l = new PCons(a[k], l);
      return l;
    }

    public Interpreter() {
      set_special("t", true);
      prim("car", a => ((PCons)a[0]).hd);
      prim("cdr", a => ((PCons)a[0]).tl);
      prim("cons", a => new PCons(a[0], (PCons)a[1]));
      prim("list", list);
      prim("vector", a => a);
      prim("pair?", a => a[0] is PCons);
      prim("not", a => !truth(a[0]));
      prim("=", a => Equals(a[0], a[1]));
      prim("+", a => a.Aggregate((x, y) => (dynamic)x + (dynamic)y));
      prim("-", a => a.Aggregate((x, y) => (dynamic)x - (dynamic)y));
      prim("*", a => a.Aggregate((x, y) => (dynamic)x * (dynamic)y));
      prim("/", a => a.Aggregate((x, y) => Convert.ToDouble(x) / (dynamic)y));
      prim("intern", a => intern(a[0].ToString()));
      prim("error", a => { throw new Condition(a); });
      prim("try", a => {
	try {
	  return ((Function)a[0]).Invoke0();
	} catch (Exception e) {
	  Exception x = e is TargetInvocationException ? e.InnerException : e;
	  return ((Function)a[1]).Invoke1(x as Condition ?? new Condition(x.Message));
	}
      });
      prim("eval", a => eval(a[0], new PCons(a[1], null)));
      prim("load", a => load(a[0].ToString()));
      prim("spawn", a => {
	Thread t = new Thread(() => ((Function)a[0]).Invoke0());
	t.Start();
	return t;
      });
      prim("type", a => Type.GetType(a[0].ToString()));
      prim("new", a => Activator.CreateInstance(Type.GetType(a[0].ToString()), a[1..]));
      prim(".", a => {
	Type t = a[0] as Type;
	return (t ?? a[0].GetType()).InvokeMember(a[1].ToString(), BindingFlags.InvokeMethod | BindingFlags.GetProperty
	  | BindingFlags.GetField, null, t == null ? a[0] : null, a[2..]);
      });
    }

    public Symbol intern(string name) {
      return Symbol.intern(name);
    }
    public void set_special(string name, object value) {
      m_globals[intern(name)] = value;
    }
    public void add_function(string package, string name, Function f) {
      m_globals[intern(package + "/" + name)] = f;
    }
    public object eval(string text) {
      return run(new StringReader(text));
    }
    public object load(string path) {
      using (TextReader r = File.OpenText(path))
	return run(r);
    }
    object run(TextReader r) {
      object v = null;
      while (skip(r) != -1)
	v = eval(read(r), null);
      return v;
    }

    static int skip(TextReader r) {
      int c;
      while ((c = r.Peek()) != -1 && (char.IsWhiteSpace((char)c) || c == ';'))
	if (c == ';')
	  r.ReadLine();
	else
	  r.Read();
      return c;
    }
    public static object read(TextReader r) {
      int c = skip(r);
      r.Read();
      if (c == '(') {
	ArrayList l = new ArrayList();
	while ((c = skip(r)) != ')') {
	  if (c == -1)
	    throw new Condition("missing )");
	  l.Add(read(r));
	}
	r.Read();
	return list(l);
      }
      if (c == '\'')
	return new PCons(Symbol.intern("quote"), new PCons(read(r), null));
      string s = "";
      if (c == '"') {
	while ((c = r.Read()) != '"' && c != -1)
	  s += (char)(c == '\\' ? r.Read() : c);
	return s;
      }
      for (s += (char)c; (c = r.Peek()) != -1 && !char.IsWhiteSpace((char)c) && "()';\"".IndexOf((char)c) < 0;)
	s += (char)r.Read();
      if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
	return i;
      if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
	return d;
      return s == "nil" ? null : Symbol.intern(s);
    }

    static bool truth(object o) {
      return o != null && !false.Equals(o);
    }
    // the frame of env that holds s, else the globals
    IDictionary frame(object s, PCons env) {
      for (; env != null; env = env.tl)
	if (((IDictionary)env.hd).Contains(s))
	  return (IDictionary)env.hd;
      return m_globals;
    }
    Function lambda(object parms, PCons forms, PCons env) {
      return new Prim(args => {
	Hashtable f = new Hashtable();
	int k = 0;
	for (PCons p = parms as PCons; p != null; p = p.tl)
	  f[p.hd] = args[k++];
	return body(forms, new PCons(f, env));
      });
    }
    object body(PCons forms, PCons env) {
      object v = null;
      for (; forms != null; forms = forms.tl)
	v = eval(forms.hd, env);
      return v;
    }
    object eval(object x, PCons env) {
      PCons p = x as PCons;
      if (p == null) {
	if (!(x is Symbol))
	  return x;
	IDictionary f = frame(x, env);
	if (!f.Contains(x))
	  throw new Condition(x + " is undefined");
	return f[x];
      }
      PCons a = p.tl;
      object v;
      switch (p.hd is Symbol ? p.hd.ToString() : "") {
      case "quote":
	return a.hd;
      case "if":
	return truth(eval(a.hd, env)) ? eval(a.tl.hd, env) : body(a.tl.tl, env);
      case "and":
	for (v = true; a != null && truth(v = eval(a.hd, env)); a = a.tl);
	return v;
      case "or":
	for (v = null; a != null && !truth(v = eval(a.hd, env)); a = a.tl);
	return v;
      case "lambda":
	return lambda(a.hd, a.tl, env);
      case "begin":
	return body(a, env);
      case "let":
	Hashtable let = new Hashtable();
	for (PCons b = a.hd as PCons; b != null; b = b.tl)
	  let[((PCons)b.hd).hd] = eval(((PCons)b.hd).tl.hd, env);
	return body(a.tl, new PCons(let, env));
      case "define":
	if (a.hd is PCons n)
	  return m_globals[n.hd] = lambda(n.tl, a.tl, env);
	return m_globals[a.hd] = eval(a.tl.hd, env);
      case "set!":
	return frame(a.hd, env)[a.hd] = eval(a.tl.hd, env);
      }
      Function fn = eval(p.hd, env) as Function;
      if (fn == null)
	throw new Condition(p.hd + " is not a function");
      object[] args = new object[PCons.length(a)];
      for (int k = 0; a != null; a = a.tl)
	args[k++] = eval(a.hd, env);
      return fn.Invoke(args);
    }
  }
}
