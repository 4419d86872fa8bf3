// Stand-in for the host's API: the statement nodes of a parse tree.
namespace _3S.CoDeSys.Core.LanguageModel
{
    public interface IStatement
    {
        void AcceptVisitor(IExprVisitor visitor);
    }

    public interface ISequenceStatement : IStatement
    {
        IStatement[] Statements { get; }
    }

    public interface IExpressionStatement : IStatement
    {
        IExpression Expr { get; }
    }

    public interface IIfStatement : IStatement
    {
        IExpression Condition { get; }

        IStatement IfThen { get; }

        /// <summary>The ELSE (or ELSIF) part; null when there is none.</summary>
        IStatement IfElse { get; }
    }

    public interface ICaseStatement : IStatement
    {
        IExpression Switch { get; }

        ICase[] Cases { get; }

        IStatement Else { get; }
    }

    public interface ICase
    {
        ICaseLabelStatement Label { get; }

        IStatement Controlled { get; }
    }

    public interface ICaseLabelStatement : IStatement
    {
        IExpression[] cases { get; }
    }

    public interface IForStatement : IStatement
    {
        IExpression CounterStart { get; }

        IExpression Condition { get; }

        IExpression Counter { get; }

        IExpression By { get; }

        IStatement Controlled { get; }
    }

    public interface IRepeatStatement : IStatement
    {
        IExpression Condition { get; }

        IStatement Controlled { get; }
    }

    public interface IWhileStatement : IStatement
    {
        IExpression Condition { get; }

        IStatement Controlled { get; }
    }

    public interface IEmptyStatement : IStatement { }

    public interface IBreakPointStatement : IStatement { }

    public interface ICommentStatement : IStatement { }

    public interface ILabelStatement : IStatement { }

    public interface IJumpStatement : IStatement { }

    public interface IReturnStatement : IStatement { }

    public interface IContinueStatement : IStatement { }

    public interface IExitStatement : IStatement { }
}
