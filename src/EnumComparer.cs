/*
 * An equality comparer for InputCommand that compares with == and hashes by the int-cast value. It
 * is exposed as one shared static instance for keyed collections.
 */
using System.Collections.Generic;

public class EnumComparer {

    public static InputCommandComparer INPUT_COMMAND = new InputCommandComparer();
}

public class InputCommandComparer : IEqualityComparer<InputCommand> {

    public bool Equals(InputCommand x, InputCommand y) {

        return x == y;
    }

    public int GetHashCode(InputCommand obj) {
        return (int)obj;
    }
}
