// Stand-in for the host's API: the expression nodes of a parse tree.
namespace _3S.CoDeSys.Core.LanguageModel
{
    public interface IExpression
    {
        void AcceptVisitor(IExprVisitor visitor);

        /// <summary>Reports an error of the compiler at this node.</summary>
        void AddError(string message);

        /// <summary>Reports a warning of the compiler at this node.</summary>
        void AddWarning(string message);
    }

    public interface IAssignmentExpression : IExpression
    {
        IExpression LValue { get; }

        IExpression RValue { get; }
    }

    public interface IVariableExpression : IExpression
    {
        string Name { get; }
    }

    /// <summary>The area of a direct address: input, output or memory.</summary>
    public enum DirectVariableLocation
    {
        I,
        Q,
        M
    }

    public interface IDirectAddress
    {
        DirectVariableLocation Location { get; }
    }

    /// <summary>A direct address such as %QX0.1; ToString gives its text.</summary>
    public interface IAddressExpression : IExpression
    {
        IDirectAddress DirectAddress { get; }
    }

    public interface IOperatorExpression : IExpression
    {
        IExpression[] Operands { get; }
    }

    /// <summary>A call of a POU; Callee.ToString gives the POU's name.</summary>
    public interface ICallExpression : IExpression
    {
        IExpression Callee { get; }

        /// <summary>The EN condition of the call; null when there is none.</summary>
        IExpression Condition { get; }

        IAssignmentExpression[] InputAssigns { get; }

        IAssignmentExpression[] OutputAssigns { get; }
    }

    public interface ICaseRangeExpression : IExpression
    {
        IExpression Low { get; }

        IExpression High { get; }
    }

    public interface ILiteralExpression : IExpression { }

    public interface IGlobalScopeExpression : IExpression { }

    public interface IDeRefAccessExpression : IExpression { }

    public interface ICompoAccessExpression : IExpression { }

    public interface IIndexAccessExpression : IExpression { }

    public interface IBaseExpression : IExpression { }

    public interface IThisExpression : IExpression { }

    public interface IConversionExpression : IExpression { }

    public interface IPouReference : IExpression { }

    public interface ITypeReference : IExpression { }

    public interface IVariableReference : IExpression { }
}
