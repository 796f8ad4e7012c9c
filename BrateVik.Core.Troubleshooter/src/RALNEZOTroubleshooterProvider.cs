/*
 * Answers item lookups from the SQLite troubleshooter tables with raw SQL run through a connection
 * buffer. GetItem normalizes the URL and runs one query that returns the item and, if asked, its
 * direct children, each with localized text and the titles of its system area, part and symptom.
 * The row flagged IsSelf becomes the result, and the other rows become its Children. Cause items
 * then get their related videos from a second localized query. ItemExists is GetItem without
 * culture or children, tested for null.
 */
using BrateVik.Core.Data;
using BrateVik.Core.Troubleshooter.Models;
using BrateVik.Core.Troubleshooter.Models.Dto;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BrateVik.Core.Troubleshooter
{
    public class RALNEZOTroubleshooterProvider : IDCSTroubleshooterProvider
    {
        private readonly SQLiteAsyncConnectionBuffer sqliteAsyncConnectionBuffer;

        public RALNEZOTroubleshooterProvider(ISQLiteDataProvider dbDataProvider)
        {
            // The buffer is given the connection getter as a delegate rather than a connection,
            // and every query runs through its UsingDbAsync.
            sqliteAsyncConnectionBuffer = new SQLiteAsyncConnectionBuffer(dbDataProvider.GetAsyncDbConnection);
        }

        public async Task<TroubleshooterItemDto> GetItem(string url, string culture = default, bool includeChildren = false, string pthPath = default)
        {
            // Null becomes empty, trailing slashes are dropped and letters are lowered, so "A/B/"
            // is looked up as "a/b".
            url = (url ?? string.Empty).TrimEnd('/').ToLower();

            // Arguments bind in order to Url, Language, IncludeChildren and PthPath in the query's
            // const row. A row is kept when its Url equals the target or, with includeChildren,
            // lies exactly one segment deeper: for "a/b", "a/b/c" passes but "a/b/c/d" fails the
            // '/%/%' test. A non-empty pthPath also keeps only items whose Url is a prefix or
            // extension of the Url of a PthRelations row whose PthPath is a prefix of pthPath. A
            // null culture matches no locale row, so base texts are returned.
            var data = await sqliteAsyncConnectionBuffer.UsingDbAsync(db =>
                db.QueryAsync<TroubleshooterItemDto>(ItemQuery, url, culture, includeChildren, pthPath));

            // IsSelf comes from I.Url = const.Url; with no exact match, null is returned even when
            // child rows came back.
            var item = data.FirstOrDefault(x => x.IsSelf == true);
            if (item == null)
            {
                return null;
            }

            // Without includeChildren this is an empty array rather than null, so JSON output
            // still shows Children.
            item.Children = data.Where(x => x.IsSelf != true).ToArray();

            // Only Cause items load videos; for other types YouTubeVideos stays null.
            if (item.ItemType == TroubleshooterItemType.Cause)
            {
                // A second query binds culture and item.Id to Language and ItemId; videos linked
                // through ItemYouTubeVideoRelations take Headline and Description from
                // YouTubeVideoLocales where that language has a row.
                item.YouTubeVideos = (await sqliteAsyncConnectionBuffer.UsingDbAsync(db => db.QueryAsync<TroubleshooterYouTubeVideo>(ItemVideoQuery, culture, item.Id))).ToArray();
            }

            return item;
        }

        public async Task<bool> ItemExists(string url, string pth = default)
        {
            // No culture and no children are requested; for a Cause item this still runs the video
            // query.
            var result = await GetItem(url, default, false, pth);
            return result != null;
        }

        // Returns the item itself and, optionally, its direct children with locales.
        private static readonly string ItemQuery = @"
        SELECT * 
        FROM (
	        WITH 
		        const AS 
		        (
			        SELECT 
				        ? AS Url,
				        ? AS Language, 
                        ? AS IncludeChildren,
				        ? AS PthPath
		        ),
		        loclizedItems as (
			        SELECT 
				        I.Id,
				        IfNULL(L.Title, I.Title) as Title,
				        IfNULL(L.Text, I.Text) as Text,
				        I.ParentId,
				        I.GroupId,
				        I.SystemAreaId,
				        I.SystemPartId,
				        I.SymptomId,
				        I.Url,
				        I.Type, 
				        I.Category,
				        I.IsGroup,
				        I.SortOrder,
				        I.ProductTypeIds,
						IfNULL(L.SupportUrl, I.SupportUrl) as SupportUrl
			        FROM 
				        Items AS I, const
				        LEFT OUTER JOIN Locales AS L on L.ItemId = I.Id and L.Language = const.Language		
		        ),
		        pths as (
			        Select R.*
			        From PthRelations AS R, const
			        Where const.PthPath <> '' and const.PthPath like R.PthPath || '%' -- Match all descendants PTh paths
		        )
	        SELECT 
		        I.*,
		        SA.Title as SystemArea,
		        SP.Title as SystemPart,
		        SY.Title as Symptom,
		        I.Url = const.Url as IsSelf
	        FROM 
		        loclizedItems as I, const
		        LEFT OUTER JOIN loclizedItems as SA on I.SystemAreaId is not null and SA.Id = I.SystemAreaId
		        LEFT OUTER JOIN loclizedItems as SP on I.SystemPartId is not null and SP.Id = I.SystemPartId
		        LEFT OUTER JOIN loclizedItems as SY on I.SymptomId is not null and SY.Id = I.SymptomId
	        Where 
		        (
			        const.PthPath is null
			        or
			        const.PthPath = ''
			        or 
			        (
				         -- Match all loclizedItems that intersect with the selected pth paths
				        EXISTS(select * from pths as R where R.Url like I.Url || '%' or I.Url like R.Url || '%')
			        )
		        )
		        and
		        (
			        I.Url = const.Url 
			        or
			        (
                        const.IncludeChildren 
                        and 
                        I.Url like const.Url || '/%' 
                        and 
                        I.Url not like const.Url || '/%/%'
                    )
		        )	
        )
        ";

        // Returns the videos related to an item with locales.
        private static readonly string ItemVideoQuery = @"
		SELECT * 
        FROM (
	        WITH 
		        const AS 
		        (
			        SELECT 
				        ? AS Language, 
                        ? AS ItemId
		        ),
				itemVideos as (
					SELECT
						I.YouTubeVideoId AS VideoId
					FROM
						ItemYouTubeVideoRelations AS I, const
					WHERE
						const.ItemId = I.ItemId
				),
				localizedVideos as (
					SELECT
						V.Id,
						V.YouTubeVideoId,
						IfNULL(L.Headline, V.Headline) as Headline,
						IfNULL(L.Description, V.Description) as Description,
						V.StartTime,
						V.EndTime
					FROM 
				        YouTubeVideos AS V, const
				        LEFT OUTER JOIN YouTubeVideoLocales AS L on L.Id = V.Id and L.Language = const.Language
					INNER JOIN itemVideos
					ON V.Id = VideoId
				)
				SELECT 
					V.*
				FROM 
					localizedVideos as V
			)
			";
    }
}
