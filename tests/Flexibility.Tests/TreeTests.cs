/*
 * Tests for the tree components, each run through Run with inputs given as name=value strings and
 * checked by the paths, texts or numbers of its numbered outputs. A list written as a|b|c feeds
 * several items to one input.
 */
using Grasshopper.Kernel.Data;
using Xunit;

namespace Flexibility.Tests
{
    public class TreeTests
    {
        /// <summary>
        /// Shared by the dispatch test as branches {0}, {1} and {2} holding a; b, c; and d. Both of
        /// its runs read it, so neither may change it.
        /// </summary>
        private static readonly Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo> ThreeBranches =
            Run.Tree((new GH_Path(0), new object[] { "a" }), (new GH_Path(1), new object[] { "b", "c" }), (new GH_Path(2), new object[] { "d" }));

        [Fact]
        public void Dispatch_branch_splits_the_chosen_branches_from_the_rest()
        {
            // With p=1 the chosen branch {1} goes to output 0. The other branches go to output 1
            // and keep their paths.
            var c = Run.WithTree("DispatchBranch", 0, ThreeBranches, "p=1");
            Assert.Equal(new[] { "{1}" }, c.Paths(0));
            Assert.Equal(new[] { "b", "c" }, c.Texts(0));
            Assert.Equal(new[] { "{0}", "{2}" }, c.Paths(1));
            // RD? renumbers the rest from zero, so {0} and {2} become {0} and {1} while their
            // items stay a and d.
            var renumbered = Run.WithTree("DispatchBranch", 0, ThreeBranches, "p=1", "RD?=true");
            Assert.Equal(new[] { "{0}", "{1}" }, renumbered.Paths(1));
            Assert.Equal(new[] { "a", "d" }, renumbered.Texts(1));
        }

        [Fact]
        public void Insert_in_tree_adds_the_items_as_a_branch_at_the_path()
        {
            // Inserting x and y at path 2 keeps the first list at {0} and adds branch {2}.
            // Texts(0) lists the items of every branch in path order.
            var c = Run.Component("Insert_inTree", "T=1|2|3", "i=x|y", "p=2");
            Assert.Equal(new[] { "{0}", "{2}" }, c.Paths(0));
            Assert.Equal(new[] { "1", "2", "3", "x", "y" }, c.Texts(0));
            // Path 0 is the existing branch, so x comes after 1, 2 and 3 in it.
            Assert.Equal(new[] { "1", "2", "3", "x" }, Run.Component("Insert_inTree", "T=1|2|3", "i=x", "p=0").Texts(0));
        }

        [Fact]
        public void Tree_statistics_counts_items_branches_and_renumbers_on_request()
        {
            // Two branches, {0;3} with two items and {1;0} with one, give three items in all.
            var tree = Run.Tree((new GH_Path(0, 3), new object[] { 1, 2 }), (new GH_Path(1, 0), new object[] { 3 }));
            var c = Run.WithTree("Tree_Statistics_", 0, tree);
            Assert.Equal(new[] { 3.0 }, c.Numbers(0));
            Assert.Equal(new[] { 2.0 }, c.Numbers(1));
            Assert.Equal(new[] { "{0;3}", "{1;0}" }, c.Texts(2));
            // Output 4 holds one count per branch: 2, then 1.
            Assert.Equal(new[] { 2.0, 1 }, c.Numbers(4));
            // Output 5 stays empty unless RData? is set. It then holds the paths renumbered as {0}
            // and {1}.
            Assert.Empty(c.Paths(5));
            Assert.Equal(new[] { "{0}", "{1}" }, Run.WithTree("Tree_Statistics_", 0, tree, "RData?=true").Paths(5));
        }

        [Fact]
        public void Branch_by_key_groups_wired_lists_by_key_sorted_or_in_first_seen_order()
        {
            // Sorted keys give a then b. So {0} holds y, the item under a, and {1} holds x and z.
            var c = Run.Component("Branch by key", "k=b|a|b", "List=x|y|z");
            Assert.Equal(new[] { "{0}", "{1}" }, c.Paths(2));
            Assert.Equal(new[] { "y", "x", "z" }, c.Texts(2));
            // With S? off the branches keep first-seen key order: b's x and z, then a's y.
            Assert.Equal(new[] { "x", "z", "y" }, Run.Component("Branch by key", "k=b|a|b", "List=x|y|z", "S?=false").Texts(2));
            // A list shorter than the keys: the keys past its end are skipped.
            Assert.Equal(new[] { "y", "x" }, Run.Component("Branch by key", "k=b|a|b", "List=x|y").Texts(2));
        }

        [Fact]
        public void Dispatch_index_separates_the_items_at_valid_indices()
        {
            // Of 3, 1, 1 and 9, only 3 and 1 index the four items; 1 counts once and 9 is out of
            // range. Output 0 keeps list order, b then d, rather than index order.
            var c = Run.Component("Dispatch Index", "List=a|b|c|d", "i=3|1|1|9");
            Assert.Equal(new[] { "b", "d" }, c.Texts(0));
            Assert.Equal(new[] { "a", "c" }, c.Texts(1));
        }
    }
}
