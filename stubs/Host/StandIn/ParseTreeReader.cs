// Stand-in for the host's API: there is no compiler here, so a POU's body in the stand-in's project
// file is its parse tree in the plainest form:
//   <POU name="PLC_PRG">                                  a sequence of statements
//     <Assign><Variable name="x"/><Address>%QX0.1</Address></Assign>     x := %QX0.1;
//     <Call pou="Sub"><Assign>...</Assign><Output>...</Output></Call>     Sub(in := ..., out => ...);
//     <If>condition<Then>statements</Then><Else>statements</Else></If>
//   </POU>
// Expressions: Variable, Address, Literal (value), Operator (op, operands as children), Call, Assign.
using System.Linq;
using System.Xml.Linq;
using _3S.CoDeSys.Core.LanguageModel;

namespace _3S.CoDeSys.StandIn
{
    public static class ParseTreeReader
    {
        public static IStatement Read(XElement body, string pou)
        {
            return Sequence(body, pou);
        }

        private static SequenceStatement Sequence(XElement e, string pou)
        {
            return new SequenceStatement { Statements = e.Elements().Select(s => Statement(s, pou)).Where(s => s != null).ToArray() };
        }

        private static IStatement Statement(XElement e, string pou)
        {
            if (e.Name.LocalName == "If")
            {
                XElement then = e.Element("Then"), otherwise = e.Element("Else");
                return new IfStatement
                {
                    Condition = Expression(e.Elements().First(c => c != then && c != otherwise), pou),
                    IfThen = then == null ? null : Sequence(then, pou),
                    IfElse = otherwise == null ? null : Sequence(otherwise, pou),
                };
            }
            ExpressionNode expression = Expression(e, pou);
            return expression == null ? null : new ExpressionStatement { Expr = expression };
        }

        private static ExpressionNode Expression(XElement e, string pou)
        {
            ExpressionNode node;
            switch (e.Name.LocalName)
            {
                case "Variable":
                    node = new VariableExpression { Name = (string)e.Attribute("name") };
                    break;
                case "Address":
                    node = new AddressExpression { Text = e.Value.Trim() };
                    break;
                case "Literal":
                    node = new LiteralExpression { Value = (string)e.Attribute("value") };
                    break;
                case "Operator":
                    node = new OperatorExpression { Operator = (string)e.Attribute("op"), Operands = e.Elements().Select(o => (IExpression)Expression(o, pou)).ToArray() };
                    break;
                case "Assign":
                case "Output":
                    node = new AssignmentExpression { LValue = Expression(e.Elements().First(), pou), RValue = Expression(e.Elements().Last(), pou) };
                    break;
                case "Call":
                    node = new CallExpression
                    {
                        Callee = new VariableExpression { Name = (string)e.Attribute("pou"), Pou = pou },
                        InputAssigns = e.Elements("Assign").Select(a => (IAssignmentExpression)Expression(a, pou)).ToArray(),
                        OutputAssigns = e.Elements("Output").Select(a => (IAssignmentExpression)Expression(a, pou)).ToArray(),
                    };
                    break;
                default:
                    return null;
            }
            node.Pou = pou;
            return node;
        }
    }
}
