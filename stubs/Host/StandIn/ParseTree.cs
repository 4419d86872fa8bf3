// Stand-in for the host's API: the nodes of a POU's parse tree that the stand-in's project file can
// hold (see ParseTreeReader). Messages put on a node go to the language model manager.
using _3S.CoDeSys.Core.LanguageModel;

namespace _3S.CoDeSys.StandIn
{
    public abstract class ExpressionNode : IExpression
    {
        /// <summary>The POU whose code holds the node.</summary>
        public string Pou { get; set; }

        public abstract void AcceptVisitor(IExprVisitor visitor);

        public void AddError(string message)
        {
            Services.LanguageModelManager.CodeMessages.Add(new CodeMessage(true, Pou, message));
        }

        public void AddWarning(string message)
        {
            Services.LanguageModelManager.CodeMessages.Add(new CodeMessage(false, Pou, message));
        }
    }

    public class SequenceStatement : ISequenceStatement
    {
        public IStatement[] Statements { get; set; }

        public void AcceptVisitor(IExprVisitor visitor) { visitor.visit(this); }
    }

    public class ExpressionStatement : IExpressionStatement
    {
        public IExpression Expr { get; set; }

        public void AcceptVisitor(IExprVisitor visitor) { visitor.visit(this); }
    }

    public class IfStatement : IIfStatement
    {
        public IExpression Condition { get; set; }

        public IStatement IfThen { get; set; }

        public IStatement IfElse { get; set; }

        public void AcceptVisitor(IExprVisitor visitor) { visitor.visit(this); }
    }

    public class AssignmentExpression : ExpressionNode, IAssignmentExpression
    {
        public IExpression LValue { get; set; }

        public IExpression RValue { get; set; }

        public override void AcceptVisitor(IExprVisitor visitor) { visitor.visit(this); }
    }

    public class VariableExpression : ExpressionNode, IVariableExpression
    {
        public string Name { get; set; }

        public override void AcceptVisitor(IExprVisitor visitor) { visitor.visit(this); }

        public override string ToString() { return Name; }
    }

    public class AddressExpression : ExpressionNode, IAddressExpression, IDirectAddress
    {
        /// <summary>The address as written, e.g. "%QX0.1".</summary>
        public string Text { get; set; }

        public IDirectAddress DirectAddress
        {
            get { return this; }
        }

        public DirectVariableLocation Location
        {
            get { return (DirectVariableLocation)System.Enum.Parse(typeof(DirectVariableLocation), Text.Substring(1, 1), true); }
        }

        public override void AcceptVisitor(IExprVisitor visitor) { visitor.visit(this); }

        public override string ToString() { return Text; }
    }

    public class LiteralExpression : ExpressionNode, ILiteralExpression
    {
        public string Value { get; set; }

        public override void AcceptVisitor(IExprVisitor visitor) { visitor.visit(this); }

        public override string ToString() { return Value; }
    }

    public class OperatorExpression : ExpressionNode, IOperatorExpression
    {
        public string Operator { get; set; }

        public IExpression[] Operands { get; set; }

        public override void AcceptVisitor(IExprVisitor visitor) { visitor.visit(this); }
    }

    public class CallExpression : ExpressionNode, ICallExpression
    {
        public IExpression Callee { get; set; }

        public IExpression Condition { get; set; }

        public IAssignmentExpression[] InputAssigns { get; set; }

        public IAssignmentExpression[] OutputAssigns { get; set; }

        public override void AcceptVisitor(IExprVisitor visitor) { visitor.visit(this); }
    }
}
