/*
 * Walks a Lisp tree depth first and returns a two-element list saying whether the tree contains a
 * block-terminator name and whether it contains the given symbol; the walk stops as soon as both
 * have been seen.
 */
using System;
using System.Collections;
using Mcd;
using mslisp;

namespace Engine {
  class ScanBTSym : FunctionBase {
      /// <summary>
      /// A set of lower-case terminator names in which only the keys matter.
      /// </summary>
      class BlockTerms : Hashtable {
	public BlockTerms(){
	  this["mc_find"] = true;
	  this["mc_minerr"] = true;
	  this["mc_minimize"] = true;
	  this["mc_maximize"] = true;
	  this["mc_odesolve"] = true;
	  this["mc_pdesolve"] = true;
	}
      }

    static bool IsBT(Object b) {
      if (b != null) {
	// Font tags are stripped and the text is lower-cased before lookup, so "MC_Find" matches.
	return s_block_terminators.Contains(Tags.StripFontTag(b.ToString()).ToLower());
      } else {
	return false;
      }
    }

    Symbol m_symbolic;
    static Hashtable s_block_terminators = new BlockTerms();

    public ScanBTSym(Symbol s) {
      m_symbolic = s;
    }
    public override object Invoke(object[] args) {
      bool btFound = false;
      bool symbolicFound = false;
      Object o;
      PCons pc;
      Stack stack = new Stack();  // need depth-first walk
      stack.Push(args[0]);
      while (stack.Count > 0) {
	o = stack.Pop();
	pc = o as PCons;
	if (pc == null) {
	  Symbol s = o as Symbol;
	  // A symbol is replaced by its base before both tests.
	  if (s != null)
	    o = s.@base;
	  if (IsBT(o)) {
	    btFound = true;
	    if (symbolicFound)
	      break;
	  } else if (o == m_symbolic) {
	    symbolicFound = true;
	    if (btFound)
	      break;
	  }
	} else {
	  // Pushes every element of the list, so the elements are later popped in reverse order.
	  do {
	    stack.Push(pc.hd);
	    pc = pc.tl;
	  } while (pc != null);
	}
      }
      return new PCons(btFound, new PCons(symbolicFound, null));
    }
  }
}
