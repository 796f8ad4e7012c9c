/*
 * Holds the default culture and SQL templates whose {URL}, {CHILD_URL} and {CULTURE} placeholders
 * are replaced with escaped values before the queries run.
 */
namespace BrateVik.Core.SpareParts
{
    internal class Constants
    {
        internal const string DefaultCulture = "en";

        /// <summary>
        /// Selects the {URL} row plus its direct children: 'x/%' but not 'x/%/%' keeps exactly one
        /// more path segment, so /pumps matches /pumps/valves but not /pumps/valves/seals. Products
        /// join only onto the {URL} row, and each localized column falls back to its base column.
        /// </summary>
        internal static string NodesQuery =
            "SELECT\r\n\tN.Id,\r\n\tU.Url,\r\n\tIFNULL(NL.Title, N.Title) AS Title, \r\n\tN.Nest,\r\n\tP.CodeNumber,\r\n    P.PthPath,\r\n\tIFNULL(IFNULL(PL.Description, P.Description), N.Description) AS Description,\r\n    IFNULL(PL.Headline, P.Headline) AS Headline,\r\n\tIFNULL(PTL.Type, PT.Type) AS Type\r\nFROM Urls AS U\r\nJOIN NavigationNodes AS N ON N.Id = U.NavigationNodeId\r\nLEFT OUTER JOIN NavigationNodeLocales AS NL ON NL.Id = N.Id AND NL.Lang = '{CULTURE}'\r\nLEFT OUTER JOIN NavigationNodeProducts AS NP ON NP.NavigationNodeId = N.Id  AND U.Url = '{URL}'\r\nLEFT OUTER JOIN Products AS P ON P.Id = NP.ProductId\r\nLEFT OUTER JOIN ProductLocales AS PL ON PL.Id = P.Id AND PL.Lang = '{CULTURE}'\r\nLEFT OUTER JOIN ProductTypes AS PT ON PT.Id = P.TypeId\r\nLEFT OUTER JOIN ProductTypeLocales AS PTL ON PTL.Id = PT.Id AND PTL.Lang = '{CULTURE}'\r\nWHERE U.Url = '{URL}' \r\nOR \r\n(\r\n\tU.Url LIKE '{CHILD_URL}/%' \r\n\tAND \r\n\tU.Url NOT LIKE '{CHILD_URL}/%/%'\r\n)";
        /// <summary>
        /// The outer SELECT lets a WHERE appended by the caller filter the grouped rows, one per
        /// node.
        /// </summary>
        internal static string NodesByIdQuery =
            @"SELECT * 
FROM (
	SELECT
		N.Id,
		U.Url,
		IFNULL(NL.Title, N.Title) AS Title, 
		N.Description, 
		N.NodeType,
		IFNULL(NL1.Title, N1.Title) AS ParentNodeTitle
	FROM NavigationNodes AS N 
	JOIN Urls AS U ON N.Id = U.NavigationNodeId 
    LEFT OUTER JOIN NavigationNodeLocales AS NL ON NL.Id = N.Id AND NL.Lang = '{CULTURE}'
    LEFT OUTER JOIN NavigationNodes AS N1 on N1.Id = N.UnambiguityParentId
    LEFT OUTER JOIN NavigationNodeLocales AS NL1 ON NL1.Id = N1.Id AND NL1.Lang = '{CULTURE}'
    Group by N.Id
)";

        /// <summary>
        /// Builds a lowercase search text for each node and locale row. Replacing '&gt;&lt;' first
        /// collapses empty '&lt;&gt;' gaps, so 'Pump&lt;&gt;&lt;&gt;x' becomes 'pump x'. Only the
        /// four listed node types remain.
        /// </summary>
        public static string NodeSearchTextDataQuery =
            @"Select 
    Id,
	Lang,
	NodeType,
    lower(replace(replace(text,'><',''),'<>',' ')) as Text
    From (
	    Select 
		    N.Id,
		    L.Lang,
		    N.NodeType,
		    N.Title || '<>' || 
		    ifnull(L.Title, '') || '<>' ||
		    ifnull(N.Description, '') || '<>' ||
		    replace(ifnull(N.ProductCodeNumbers, ''), ',', '<>')
		    as Text,
		    Case NodeType 
		    WHEN 'Product' THEN 1 
		    WHEN 'ProductType' THEN 2
		    WHEN 'Application' THEN 3
		    WHEN 'Category' THEN 4
		    ELSE 0 END as SortOrder
	    From NavigationNodes as N
	    Left Outer Join NavigationNodeLocales as L on L.Id = N.Id
	    Where SortOrder <> 0
	    Order by SortOrder
    )";
    }
}
