/*
 * Bookmark data that carries enum ids and display strings for both source and level. Enum values
 * follow declaration order from zero, so reordering members changes them.
 */
namespace Garlarel.SDK.Models
{
    public class BookmarksDto
    {
        public int Id {get;set;}
        public string ExamTitle {get;set;}
        public int ChapterId {get;set;}
        public string ChapterTitle {get;set;}
        public string ChapterPicture {get;set;}
        public BookmarkSource SourceId {get;set;}
        public BookmarkLevel LevelId {get;set;}
        public string Level {get;set;}
        public string Source {get;set;}
    }

    public enum BookmarkSource
    {
        BookmarkSourceManual,
        BookmarkSourceAuto
    }

    public enum BookmarkLevel 
    {
        BookmarkLevelPending, 
        BookmarkLevelToWork, 
        BookmarkLevelToCheck, 
        BookmarkLevelMastered,
        /// <summary>
        /// None is declared last, so its value is 4.
        /// </summary>
        None
    }
}
