/*
 * Describes a simulator session: who owns it, its type and origin, and the questions it serves.
 */
using System.Collections.Generic;


namespace Garlarel.SDK.Models
{    
    public class SimulatorDto
    {
        public int Id { get; set; }
        public string UserId { get; set; }
        public SimulatorTypeDto SimulatorType { get; set; }
        public SimulatorOriginDto SimulatorOrigin { get; set; }
        public int EntityId { get; set; }
        public List<QuestionDto> Questions { get; set; }
    }
}
