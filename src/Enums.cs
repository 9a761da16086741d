/*
 * Declares the quantifier operators the parser applies and the outcome codes a run can report or
 * expect.
 */
namespace Ayane
{
    enum Op
    {
        all,
        and,
        eq,
        eqv,
        exists,
        none,
        not,
        or
    }
    enum Result
    {
        CounterSatisfiable,
        GaveUp,
        Inappropriate,
        MemoryOut,
        None,
        Satisfiable,
        Theorem,
        Timeout,
        Unsatisfiable
    }
}
