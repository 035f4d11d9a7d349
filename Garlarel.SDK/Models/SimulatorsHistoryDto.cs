/*
 * Aggregates past simulator results with an overall count, a success count and an average score.
 */
using System.Collections.Generic;


namespace Garlarel.SDK.Models
{
    public class SimulatorsHistoryDto
    {
        public int Count { get; set; }
        public double AverageScore { get; set; }
        public int NbrOfSuccess { get; set; }
        public List<SimulatorResultDto> Results { get; set; }
    }   
}
