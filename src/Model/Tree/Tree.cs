/*
 * Tree node model for the device view: a name, an ordered child list, and background and
 * foreground colour names, with a recursive structural comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Configuratore_XC3.Model.Tree
{
    class Tree
    {
    }
    public class TreeViewItemNode
    {
        /// <summary>
        /// Children returns this same list, so adding through either one changes the node.
        /// </summary>
        public List<TreeViewItemNode> _children = new List<TreeViewItemNode>();
        public IList<TreeViewItemNode> Children
        {
            get { return _children; }
        }
        public string Name { get; set; }
        private string _backgroundColor= "White";

        public string BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }
        private string _foregroundColor = "Black";
        public string ForegroundColor
        {
            get { return _foregroundColor; }
            set { _foregroundColor = value; }
        }

        /// <summary>
        /// Compares name, background colour and child count, then each pair of children in order,
        /// recursively; foreground colour is not compared, and other must not be null.
        /// </summary>
        public bool IsEqual(TreeViewItemNode other)
        {
            if (BackgroundColor != other.BackgroundColor ||
            Children.Count() != other.Children.Count() ||
            Name != other.Name)
                return false;

            for (int i = 0; i < Children.Count(); i++)
            {
                if (Children[i].IsEqual(other.Children[i]) == false) return false;
            }

            return true;
        }
    }
}
