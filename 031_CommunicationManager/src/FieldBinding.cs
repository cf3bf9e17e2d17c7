/*
 * Binds a reflected FieldInfo to an object value and an optional child AbstractDataValue. Public
 * getters read them, and private setters leave them to be written only by the constructors,
 * CopyFrom and Clone. Every constructor chains to the private one, which passes 9 to the base.
 */
using System;
using System.Reflection;

internal
sealed
class
FieldBinding
: AbstractDataValue
{
    private object value;

    public object GetValue() { return value; }

    private
    void
    SetValue(object @as) { value = @as; }

    private
    FieldInfo
    fieldInfo;

    public FieldInfo GetFieldInfo() { return fieldInfo; }

    private
    void
    SetFieldInfo(FieldInfo @as) { fieldInfo = @as; }

    private
    AbstractDataValue
    child;

    public AbstractDataValue GetChild() { return child; }

    private
    void
    SetChild(AbstractDataValue @as) { child = @as; }

    public
    FieldBinding(
        FieldInfo
        @as,
        object
        by
    )
        :
        this()
    {
        SetFieldInfo(@as);
        SetValue(by);
    }

    public
    FieldBinding(
        FieldInfo
        @as,
        object
        by,
        AbstractDataValue
        @do
    )
        :
        this(@as, by)
    {
        SetChild(@do);
    }

    private
    FieldBinding()
        :
        base(9) { }

    public
    override
    ValueBase
    CopyFrom
    (
        ValueBase
        @as
    )
    {
        rl(@as . cxr());
        int
            by = @as . rl();

        // A source is accepted only when its rl() returns 9, the value this class gives its base.
        // Any other result throws ArgumentOutOfRangeException, and by then rl(@as.cxr()) has
        // already run on this instance.
        if (by == 9)
        {
            FieldBinding
                @do = (FieldBinding) @as;
            SetValue(@do . GetValue());
            SetFieldInfo(@do . GetFieldInfo());
        }

        else
        {
            throw new ArgumentOutOfRangeException();
        }

        return this;
    }

    public
    override
    ValueBase
    Clone()
    {
        // The copy gets the same value, FieldInfo and child references, so it shares those objects
        // rather than duplicating them.
        FieldBinding
            @as = new FieldBinding();
        @as . SetValue(GetValue());
        @as . SetFieldInfo(GetFieldInfo());
        @as . SetChild(GetChild());
        @as . rl(cxr());

        return @as;
    }
}
