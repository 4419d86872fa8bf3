// Stand-in for the host's API: the pragma nodes of a parse tree ({IF defined(...)}, {attribute ...}, ...).
namespace _3S.CoDeSys.Core.LanguageModel
{
    public interface IPragmaStatement : IStatement { }

    public interface IPragmaAssertion : IStatement { }

    public interface IPragmaIfStatement : IStatement { }

    public interface IDefineStatement : IStatement { }

    public interface IPragmaOperatorExpression : IExpression { }

    public interface IDefinedExpression : IExpression { }

    public interface IHasValueExpression : IExpression { }

    public interface IHasAttributeExpression : IExpression { }

    public interface IHasTypeExpression : IExpression { }

    public interface IDefineReference : IExpression { }
}
