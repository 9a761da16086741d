/*
 * Reads a TPTP problem from a file, or from standard input when the path is stdin, and feeds it to
 * the clause store, all inside the constructor. cnf lines go straight to Cnf.Add and Clause.Add,
 * and include lines start a nested parser that shares the symbol table. Every other formula kind
 * is parsed into a formula and handed to Cnf.Convert. The lexer keeps one lookahead character in
 * c, the current token in token, and in value the symbol, variable or constant that token stands
 * for. The parser is recursive descent: Expr handles binary connectives, Prefix quantifiers and
 * negation, Infix equality, and Element terms.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using SGL = System.Collections.Generic;

namespace Ayane
{
  sealed class TptpParser
  {
    /// <summary>
    /// These codes mark multi-character tokens. They are negative so they cannot clash with
    /// character codes, and none equals -1, which marks end of input.
    /// </summary>
    const int k_eqv = -2;
    const int k_larrow = -3;
    const int k_nand = -4;
    const int k_ne = -5;
    const int k_nor = -6;
    const int k_object = -7;
    const int k_rarrow = -8;
    const int k_symbol = -9;
    const int k_var = -10;
    const int k_xor = -11;

    /// <summary>
    /// Maps symbol text to its Function. Included files get the same map, so a name denotes the
    /// same Function everywhere.
    /// </summary>
    SGL.Dictionary<string, object> symbols;

    StringBuilder sb;
    TextReader reader;
    /// <summary>
    /// c is the lookahead character (-1 at end of input); token is either a character code or one
    /// of the k_ constants.
    /// </summary>
    int c, token;
    object value;
    string path;

    public TptpParser(string path)
        : this(path, new SGL.Dictionary<string, object>())
    {
    }

    private SGL.Dictionary<string, object> vars = new SGL.Dictionary<string, object>();

    public TptpParser(string path, SGL.Dictionary<string, object> symbols)
    {
      this.path = path;
      this.symbols = symbols;

      if (path == "stdin")
      {
        reader = Console.In;
        Run();
        return;
      }

      using (reader = new StreamReader(path))
      {
        Run();
      }
    }

    static Regex statusrx =
        new Regex(@"Status\s*:\s*(\w+)", RegexOptions.Compiled);

    /// <summary>
    /// Appends the lookahead to sb and advances; the caller must already have created sb.
    /// </summary>
    void Addc()
    {
      sb.Append((char)c);
      Read();
    }

    bool Alnum()
    {
      return char.IsLetterOrDigit((char)c) || c == '_';
    }

    /// <summary>
    /// On a mismatch it returns false and leaves the token in place, which lets callers test
    /// optional tokens such as the comma between arguments.
    /// </summary>
    bool Eat(int k)
    {
      if (token != k)
        return false;

      Lex();
      return true;
    }

    object Element()
    {
      // Token and value are saved first because Lex overwrites both.
      int tk = token;
      object x = value;

      Lex();

      switch (tk)
      {
        case '(':
          x = Expr();
          Eat(')');

          return x;

        case k_object:
        case k_var:
          break;

        case k_symbol:
          // A symbol followed by ( becomes an array with the symbol first, so f(X, a) gives [f, X,
          // a]; a bare symbol stays its Function.
          if (Eat('('))
          {
            var xs = new SGL.List<object>();
            xs.Add(x);

            do
            {
              xs.Add(Expr());
            } while (Eat(','));

            Eat(')');
            x = xs.ToArray();
          }
          break;

        default:
          // Any other token where a term is needed, such as a stray operator, ends the run as
          // Inappropriate.
          throw new ResultException(Result.Inappropriate);
      }

      return x;
    }

    void Err(string s)
    {
      Console.WriteLine("{0}: {1}", path, s);
      Environment.Exit(1);
    }

    object Expr()
    {
      // Each binary connective parses its right side with Expr, so chains group to the right with
      // no precedence between them: a & b | c gives a & (b | c).
      var x = Prefix();

      switch (token)
      {
        case '&':
          Lex();
          return Logic.And(x, Expr());

        case '|':
          Lex();
          return Logic.Or(x, Expr());

        case k_eqv:
          Lex();
          return Logic.Eqv(x, Expr());

        // <= and => become disjunctions, and nand, nor and xor become negations, so only and, or,
        // not, eqv and eq reach Logic.
        case k_larrow:
          Lex();
          return Logic.Or(x, Logic.Not(Expr()));

        case k_nand:
          Lex();
          return Logic.Not(Logic.And(x, Expr()));

        case k_nor:
          Lex();
          return Logic.Not(Logic.Or(x, Expr()));

        case k_rarrow:
          Lex();
          return Logic.Or(Logic.Not(x), Expr());

        case k_xor:
          Lex();
          return Logic.Not(Logic.Eqv(x, Expr()));

        default:
          break;
      }

      return x;
    }

    /// <summary>
    /// Sets the token and moves past its last character.
    /// </summary>
    void Got(int k)
    {
      token = k;
      Read();
    }

    object Infix()
    {
      var x = Element();

      switch (token)
      {
        // x != y is built as not(x = y), and both sides are read with Element, so only one
        // equality is taken per atom.
        case k_ne:
          Lex();
          return Logic.Not(Logic.Eq(x, Element()));

        case '=':
          Lex();
          return Logic.Eq(x, Element());

        default:
          break;
      }

      return x;
    }

    void Lex()
    {
      // The loop repeats only after whitespace and comments; every other case returns or breaks
      // out.
      while (true)
      {
        // By default the token is the character itself, which covers punctuation and -1.
        token = c;

        switch (c)
        {
          case '!':
            Read();
            // A lone ! is the universal quantifier, while != becomes k_ne.
            if (c == '=')
              Got(k_ne);
            return;

          case '$':
            token = k_object;
            Read();

            sb = new StringBuilder();

            do
            {
              Addc();
            } while (Alnum());

            // $true and $false are the only dollar words accepted; any other makes the problem
            // Inappropriate.
            switch (string.IsInterned(sb.ToString()))
            {
              case "false":
                value = Logic.Not(true);
                return;

              case "true":
                value = true;
                return;
            }

            throw new ResultException(Result.Inappropriate);

          case '%':
            // Until an expected status is known, each comment line is searched for one, so Status
            // : Unsatisfiable sets Clause.expected. A word that is not a Result name is ignored,
            // and once a status is set, comments are just skipped.
            if (Clause.expected != Result.None)
            {
              do
              {
                Read();
              } while (c != '\n' && 0 <= c);
            }
            else
            {
              sb = new StringBuilder();

              do
              {
                Addc();
              } while (c != '\n' && 0 <= c);

              var m = statusrx.Match(sb.ToString());

              if (m.Success)
              {
                try
                {
                  Clause.expected = (Result)Enum.Parse(
                      typeof(Result),
                      m.Groups[1].ToString());
                }
                catch (Exception) { }
              }
            }
            continue;

          // <=> gives k_eqv and <= gives k_larrow; note that for <= the lookahead already sits
          // past the =.
          case '<':
            Read();
            if (c == '=')
            {
              Read();
              if (c == '>')
              {
                Got(k_eqv);
                return;
              }

              token = k_larrow;
              return;
            }

            // Any other < is taken as <~>: Got steps past the ~ and the extra Read past the >.
            Got(k_xor);
            Read();
            return;

          case '=':
            Read();
            if (c == '>')
              Got(k_rarrow);
            return;

          // Within quotes a backslash makes the next character literal, so 'it\'s' yields it's.
          // End of input before the closing quote stops with an error.
          case '\'':
            token = k_symbol;
            sb = new StringBuilder();

            Read();
            while (c != '\'')
            {
              switch (c)
              {
                case -1:
                  Err("unmatched '");
                  break;

                case '\\':
                  Read();
                  break;

                default:
                  break;
              }

              Addc();
            }

            Read();

            Symbol();
            return;

          // A / is taken to open a block comment, and the loop stops at the first * run followed
          // by /.
          case '/':
            Read();
            while (true)
            {
              if (c < 0)
                Err("unmatched /*");

              Read();
              if (c == '*')
              {
                do
                {
                  Read();
                } while (c == '*');

                if (c == '/')
                  break;
              }
            }

            // Steps past the closing / and lexes again.
            Read();
            continue;

          case -1:
            return;

          // ~& and ~| are nand and nor, while a lone ~ stays negation.
          case '~':
            Read();

            switch (c)
            {
              case '&':
                Got(k_nand);
                return;

              case '|':
                Got(k_nor);
                return;
            }

            return;
        }

        // A word starting with an uppercase letter is a variable. vars is never cleared, so one
        // name maps to the same Var in every formula this parser reads.
        if (char.IsUpper((char)c))
        {
          token = k_var;
          sb = new StringBuilder();

          do
          {
            Addc();
          } while (Alnum());

          var s = sb.ToString();

          if (!vars.TryGetValue(s, out value))
          {
            value = new Var();
            vars.Add(s, value);
          }

          return;
        }

        // Remaining words, including those starting with a digit, are symbols.
        if (Alnum())
        {
          token = k_symbol;
          sb = new StringBuilder();

          do
          {
            Addc();
          } while (Alnum());

          Symbol();
          return;
        }

        // Any other non-space character is a single-character token, and break leads to the Read
        // that consumes it.
        if (!char.IsWhiteSpace((char)c))
          break;

        Read();
      }

      Read();
    }

    object Prefix()
    {
      // ~ recurses only on Prefix, so it binds tighter than every binary connective.
      switch (token)
      {
        case '!':
          Lex();
          Eat('[');
          return Quant(Op.all);

        case '?':
          Lex();
          Eat('[');
          return Quant(Op.exists);

        case '~':
          Lex();
          return Logic.Not(Prefix());

        default:
          break;
      }

      return Infix();
    }

    object Quant(Op op)
    {
      // Each variable becomes its own nested quantifier, so ![X, Y]: p gives all X (all Y p).
      if (token == k_var)
      {
        object x = value;

        Lex();
        Eat(',');

        return Logic.Apply(op, x, Quant(op));
      }

      Eat(']');
      Eat(':');

      // The body is a Prefix, so ![X]: p & q parses as (all X p) & q unless the body is
      // parenthesised.
      return Prefix();
    }

    void Read()
    {
      c = reader.Read();
    }

    void Run()
    {
      Read();
      // Primes the lookahead before the first token.
      Lex();

      while (token != -1)
      {
        // Memory is checked once per formula, and passing Program.memlimit ends parsing with
        // MemoryOut.
        if (Program.memlimit < GC.GetTotalMemory(false))
          throw new ResultException(Result.MemoryOut);

        if (token != k_symbol)
          Err("formula expected");

        // sb still holds the formula kind, such as cnf, fof or include.
        var s = sb.ToString();

        Lex();
        Eat('(');

        switch (string.IsInterned(s))
        {
          case "cnf":
            {
              // The name and role are skipped. Each literal goes to Cnf.Add with the two lists,
              // then Clause.Add stores the clause.
              Lex();
              Eat(',');

              Lex();
              Eat(',');

              var xs = new SGL.List<Equation>();
              var ys = new SGL.List<Equation>();

              do
              {
                Cnf.Add(Prefix(), xs, ys);
              } while (Eat('|'));

              Clause.Add(xs, ys);
            }
            break;

          case "include":
            {
              // sb holds the quoted file name. It resolves against the TPTP environment variable,
              // or against this file's directory when that is unset.
              var dir = Environment.GetEnvironmentVariable("TPTP");

              if (dir == null)
                dir = Path.GetDirectoryName(path);

              new TptpParser(Path.Combine(dir, sb.ToString()), symbols);
              Lex();
            }
            break;

          default:
            Lex();
            Eat(',');

            // At this point sb holds the role, and a conjecture role is passed to Cnf.Convert and
            // also sets Clause.conjecture.
            bool conjecture = false;

            if (sb.ToString() == "conjecture")
            {
              conjecture = true;
              Clause.conjecture = true;
            }

            Lex();
            Eat(',');

            Cnf.Convert(conjecture, Expr());
            break;
        }

        // Trailing annotations, such as source records, are parsed and discarded.
        while (Eat(','))
          Expr();

        Eat(')');
        Eat('.');
      }
    }

    /// <summary>
    /// Every occurrence of a name yields the same Function object.
    /// </summary>
    void Symbol()
    {
      var s = sb.ToString();

      if (!symbols.TryGetValue(s, out value))
      {
        value = new Function(s);
        symbols.Add(s, value);
      }
    }
  }
}
