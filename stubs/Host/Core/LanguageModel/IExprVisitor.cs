// Stand-in for the host's API: a visitor over the statements and expressions of a parse tree; each
// node's AcceptVisitor calls the visit overload of its own kind.
namespace _3S.CoDeSys.Core.LanguageModel
{
    public interface IExprVisitor
    {
        void visit(IPragmaAssertion assertion);
        void visit(IHasValueExpression hasvalue);
        void visit(IHasAttributeExpression hasattribute);
        void visit(IHasTypeExpression hastype);
        void visit(IDefineStatement defstate);
        void visit(IPragmaIfStatement pifst);
        void visit(IPragmaOperatorExpression popexp);
        void visit(IDefinedExpression defexp);
        void visit(IPouReference pouref);
        void visit(ITypeReference typeref);
        void visit(IVariableReference varref);
        void visit(IDefineReference defref);
        void visit(IBreakPointStatement bpstate);
        void visit(ICaseStatement casest);
        void visit(ICaseLabelStatement caselabel);
        void visit(ICaseRangeExpression caserange);
        void visit(IEmptyStatement empty);
        void visit(IGlobalScopeExpression globexp);
        void visit(IDeRefAccessExpression deref);
        void visit(ICompoAccessExpression compo);
        void visit(IIndexAccessExpression indexaccess);
        void visit(IVariableExpression variable);
        void visit(IAddressExpression address);
        void visit(ILiteralExpression literal);
        void visit(IBaseExpression baseexp);
        void visit(IThisExpression thisexp);
        void visit(IConversionExpression conv);
        void visit(IOperatorExpression op);
        void visit(ICallExpression call);
        void visit(IExpressionStatement expstat);
        void visit(IPragmaStatement pragma);
        void visit(ICommentStatement comment);
        void visit(ILabelStatement label);
        void visit(IJumpStatement gotost);
        void visit(IReturnStatement returnst);
        void visit(IIfStatement ifst);
        void visit(IAssignmentExpression assign);
        void visit(ISequenceStatement seq);
        void visit(IContinueStatement cont);
        void visit(IExitStatement exit);
        void visit(IForStatement forloop);
        void visit(IRepeatStatement repeat);
        void visit(IWhileStatement whilst);
    }
}
