namespace VALRELIO.Auth.Service
{
    // The relation that an auth condition holds between a field value and the rule's value.
    public enum AuthConditionRelation
    {
        Equal,
        NotEqual,
        GreatThan,
        GreatThanEqual,
        LessThan,
        LessThanEqual,
        In,
        NotIn,
        Between
    }
}
