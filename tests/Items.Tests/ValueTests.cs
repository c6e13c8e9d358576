/*
 * Tests the tracked value types, which keep an original value (Val0) next to a current one.
 * IsChanged is set once they differ, and Reset restores the original. Null works as its own state
 * with its own original flag. The tests also cover equality rules across identities and
 * references, file data, items, keys and date sets.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using Xunit;

namespace Items.Tests
{
    public class ValueTests
    {
        [Fact]
        public void EditedValueKeepsOriginalUntilReset()
        {
            TSValue name = new TSString("Anna");
            // Setting through the base type takes an object and stores it as the current value
            // only.
            name.SetCurrentValue("Berit");
            TSString s = (TSString)name;
            Assert.True(s.IsChanged);
            Assert.Equal("Anna", s.Val0);
            Assert.Equal("Berit", s.CurrentVal);
            s.Reset();
            Assert.False(s.IsChanged);
            Assert.Equal("Anna", s.CurrentVal);
        }

        [Fact]
        public void NullValueRejectsReadsAndHasNoOriginal()
        {
            TSInt32 v = new TSInt32();
            Assert.True(v.IsNull);
            Assert.True(v.IsOriginalNull);
            Assert.False(v.IsChanged);
            // Reading a null value throws, and the exception differs: CurrentVal gives
            // NullReferenceException, Val0 gives ArgumentException.
            Assert.Throws<NullReferenceException>(() => v.CurrentVal);
            Assert.Throws<ArgumentException>(() => v.Val0);
            Assert.True(new TSString(null).IsNull);
        }

        [Fact]
        public void SettingANullValueIsAChangeThatResetUndoes()
        {
            TSInt32 v = new TSInt32();
            // Giving a value to a null original counts as a change, and Reset takes it back to
            // null.
            v.SetCurrentValue(5);
            Assert.True(v.IsChanged);
            Assert.Equal(5, v.CurrentVal);
            v.Reset();
            Assert.True(v.IsNull);
            Assert.False(v.IsChanged);
        }

        [Fact]
        public void ClearingAValueIsAChangeThatResetUndoes()
        {
            TSInt16 v = new TSInt16(7);
            // Setting IsNull counts as a change but keeps the original 7, which Reset brings back.
            v.IsNull = true;
            Assert.True(v.IsChanged);
            Assert.False(v.IsOriginalNull);
            Assert.Equal((short)7, v.Val0);
            v.Reset();
            Assert.False(v.IsNull);
            Assert.False(v.IsChanged);
            Assert.Equal((short)7, v.CurrentVal);
        }

        [Fact]
        public void ValuesCompareByContentAcrossIdentAndRef()
        {
            // The cast to TSValue selects the base-type operator, which compares content rather
            // than references.
            Assert.True(new TSBool(true) == (TSValue)new TSBool(true));
            Assert.True(new TSBool(false) != (TSValue)new TSBool(true));
            Assert.False(new TSBool(true) == (TSValue)null);
            TSBool changed = new TSBool(false);
            changed.SetCurrentValue(true);
            // The == operator treats an edited value as different from a fresh one with the same
            // current value, while Match accepts it.
            Assert.False(changed == (TSValue)new TSBool(true));
            Assert.True(changed.Match(new TSBool(true)));

            // A cache keyed by identities is looked up with references.
            Dictionary<TSValue, string> index = new Dictionary<TSValue, string> { { new TSIdent(1, 2), "a" }, { new TSIdent(3), "b" } };
            Assert.Equal("a", index[new TSRef(1, 2)]);
            Assert.False(index.ContainsKey(new TSRef(2, 1)));
        }

        [Fact]
        public void FileDataComparesContentNotName()
        {
            TSFileData a = new TSFileData("a.txt", new ByteArray(new byte[] { 1, 2 }));
            // With true as the second argument, only the bytes are compared and the file name is
            // ignored.
            Assert.True(a.Compare(new TSFileData("b.txt", new ByteArray(new byte[] { 1, 2 })), true));
            Assert.False(a.Compare(new TSFileData("a.txt", new ByteArray(new byte[] { 1, 3 })), true));
            a.SetCurrentValue(new ByteArray(new byte[] { 9 }));
            Assert.True(a.IsChanged);
            // After an edit, ByteArrayVal still returns the original bytes.
            Assert.Equal(new byte[] { 1, 2 }, a.ByteArrayVal.Array);
        }

        [Fact]
        public void ItemsMatchValueByValue()
        {
            Item a = new Item(new TSString("x"));
            a.ValueList.Add("Id", new TSIdent(1));
            a.ValueList.Add("Sub", new TSItemList(new Item[0]));
            Item b = new Item();
            b.ValueList.Add("Id", new TSIdent(1));
            b.ValueList.Add("Sub", new TSItemList(new[] { new Item() }));
            // ShallowEquals ignores the nested item lists and Name but compares Id. Match looks
            // into the sub-lists, yet also passes with different names.
            Assert.True(a.ShallowEquals(b));
            Assert.False(a.Match(b));
            b.ValueList["Sub"] = new TSItemList(new Item[0]);
            Assert.True(a.Match(b));
            b.ValueList["Id"] = new TSIdent(2);
            Assert.False(a.ShallowEquals(b));
        }

        [Fact]
        public void MissingKeysCompareEqualOnlyToMissingKeys()
        {
            KeyValue none = null;
            // Comparing against null goes through the operator without needing an instance.
            Assert.True(none == null);
            Assert.False(none != null);
            Assert.False(new KeyValue(1) == none);
        }

        [Fact]
        public void UnchangedDateSetsCompareByTheirOriginals()
        {
            // Two unchanged date sets built from the same weekdays are equal. Compare with false
            // tells different weekday sets apart.
            TSDateSet a = new TSDateSet(new PRITANEX.Shared.DateSet.WDay("mo,tu"));
            Assert.True(a.Equals(new TSDateSet(new PRITANEX.Shared.DateSet.WDay("mo,tu"))));
            Assert.False(a.Compare(new TSDateSet(new PRITANEX.Shared.DateSet.WDay("we")), false));
        }

        [Fact]
        public void UnchangedFileDataComparesTheOriginalContent()
        {
            TSFileData a = new TSFileData("a.txt", new ByteArray(new byte[] { 1, 2 }));
            Assert.Equal(new byte[] { 1, 2 }, a.ByteArrayVal.Array);
            // Compare with false also sees a difference in content between unchanged file data.
            Assert.False(a.Compare(new TSFileData("a.txt", new ByteArray(new byte[] { 1, 3 })), false));
        }
    }
}
