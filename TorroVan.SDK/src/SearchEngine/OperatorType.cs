namespace TorroVan.SDK.SearchEngine
{
	/// <summary>
	/// Tipos de operadores que soporta la interface de búsqueda.
	/// </summary>
	public enum OperatorType
    {
        /// <summary>
        /// Contains
        /// </summary>
        Contains,

        /// <summary>
        /// DifferentFromValues
        /// </summary>
        DifferentFromValues,

        /// <summary>
        /// DifferentToValues
        /// </summary>
        DifferentToValues,

        /// <summary>
        /// EndingWith
        /// </summary>
        EndingWith,

        /// <summary>
        /// EqualTo
        /// </summary>
        EqualTo,

        /// <summary>
        /// EqualToOneOfValues
        /// </summary>
        EqualToOneOfValues,

        /// <summary>
        /// HasAnyValues
        /// </summary>
        HasAnyValues,

        /// <summary>
        /// HasNoValues
        /// </summary>
        HasNoValues,

        /// <summary>
        /// StartingWith
        /// </summary>
        StartingWith,

        /// <summary>
        /// GreaterOrEqualTo
        /// </summary>
        GreaterOrEqualTo,

        /// <summary>
        /// GreaterThan
        /// </summary>
        GreaterThan,

        /// <summary>
        /// IncludedBetweenTwoValues
        /// </summary>
        IncludedBetweenTwoValues,

        /// <summary>
        /// NonIncludedBetweenTwoValues
        /// </summary>
        NonIncludedBetweenTwoValues,

        /// <summary>
        /// SmallerOrEqualTo
        /// </summary>
        SmallerOrEqualTo,

        /// <summary>
        /// SmallerThan
        /// </summary>
        SmallerThan
	}
}
