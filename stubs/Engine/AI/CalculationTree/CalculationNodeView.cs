// Stand-in for the Star Dynasties engine: the tree of an AI utility calculation: each node's value is
// computed from its parameters and its child nodes, so changing a parameter changes the values.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.AI.CalculationTree
{
    public partial interface ICalculationParam
    {
        string Name { get; }
        float Value { get; set; }
    }

    internal sealed class CalculationParam : ICalculationParam
    {
        public CalculationParam(string name, float value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public float Value { get; set; }
    }

    public sealed partial class CalculationNodeView
    {
        private readonly Func<CalculationNodeView, float> compute;
        private readonly List<CalculationNodeView> next;
        private readonly List<ICalculationParam> parameters;

        internal CalculationNodeView(string name, Func<CalculationNodeView, float> compute, IEnumerable<ICalculationParam> parameters = null, params CalculationNodeView[] next)
        {
            Name = name;
            this.compute = compute;
            this.parameters = parameters?.ToList() ?? new List<ICalculationParam>();
            this.next = next.ToList();
        }

        /// <summary>A leaf holding a fixed value read from the state.</summary>
        internal static CalculationNodeView Constant(string name, float value) => new CalculationNodeView(name, _ => value);

        public string Name { get; }
        public float Value => compute(this);
        public IEnumerable<CalculationNodeView> NextNodes => next;
        public IEnumerable<ICalculationParam> Params => parameters;

        internal float Param(int index) => parameters[index].Value;
        internal float Child(int index) => next[index].Value;

        /// <summary>The calculation as a tree of texts, for the AI logs.</summary>
        internal ITextTreeNode ToTextTree() => new TextTreeNode(LazyText.Get(Name, ": ", Value.ToString("n2"),
            parameters.Count == 0 ? "" : " (" + string.Join(", ", parameters.Select(p => p.Name + " " + p.Value.ToString("n2"))) + ")"),
            next.Select(n => n.ToTextTree()));
    }

    internal sealed class TextTreeNode : ITextTreeNode
    {
        private readonly List<ITextTreeNode> children;

        public TextTreeNode(LazyText text, IEnumerable<ITextTreeNode> children)
        {
            Text = text;
            this.children = children.ToList();
        }

        public LazyText Text { get; }
        public IEnumerable<ITextTreeNode> ChildNodes => children;
    }
}
