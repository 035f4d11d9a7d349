/*
 * Describes a chapter, its licence category and, optionally, its questions.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Garlarel.SDK.Models
{
    public class ChapterDto
    {
        public int Id { get; set; }
        public int Number { get; set; }
        public string Title { get; set; }
        public string Picture { get; set; }
        public int ExamId { get; set; }
        public bool IsLimited { get; set; }
        public LicenceCategoryDto Licence { get; set; }
        /// <summary>
        /// Ignored by JSON, so the chapter payload never carries its questions in or out.
        /// </summary>
        [JsonIgnore]
        public List<QuestionDto> Questions { get; set; }
    }
}
