/*
 * Turns user-reported incidents, cameras and parking lots from three API DTO shapes into one
 * model, so the incident list and the camera cache can hold them all. Camera and parking-lot ids
 * get a letter prefix so they can be told apart in lookups. The CameraTitle and DescriptionShort
 * properties build display text from the same fields.
 */
using System;
using Common;

using VelvoVia.Api;

namespace VelvoVia
{
    public class TrafficIncident : BaseModel
    {
        public TrafficIncident()
        {
            this.ReportedTime = DateTime.Now;
            this.ReportedBy = "";

            // Defaults for a locally created incident: score 10 and a refresh interval of 60.
            this.Score = 10;
            RefreshInterval = 60;
        }

        public TrafficIncident(IncidentDto dto)
        {
            this.ReportedTime = dto.Created.ToLocalTime();

            this.IsOfficial = dto.IsOfficial;

            if (dto.IsOfficial)
            {
                // Only official incidents have a validity window; for others both dates stay at
                // default(DateTime).
                this.ValidFrom = dto.ValidFrom.ToLocalTime();
                this.ValidTo = dto.ValidTo.ToLocalTime();
            }

            this.ReportedBy = dto.Reporter;

            // API enums are 1-based
            this.Type = (TrafficIncidentType)(dto.Type-1);

            // The list's second element is passed as Coordinate's first argument and the first
            // element as the second; cameras and parking lots use the same swap.
            this.Location = new Coordinate(dto.Location.CoordinateList[1], dto.Location.CoordinateList[0]);
            this.Description = dto.Description;

            this.Score = dto.Score;
            this.UserHasVoted = dto.UserHasVoted;

            this.Id = dto.Id.ToString();
        }

		public TrafficIncident(CameraDto dto)
		{
			this.Type = TrafficIncidentType.Camera;
			this.Location = new Coordinate (dto.Location.CoordinateList [1], dto.Location.CoordinateList [0]);
			this.HeadingDirection = dto.HeadingDirection;
			this.HeadingDirectionString = dto.HeadingDirectionString;
			this.RefreshInterval = dto.RefreshInterval;
			this.Description = dto.Description;
			this.Disclaimer = dto.Disclaimer;
            this.City = dto.City;
            Url = dto.Url;

			this.IsOfficial = true;

            // A prefix keeps camera and parking-lot ids apart: camera 5 becomes "c5", while
            // parking lot 5 becomes "p5".
            this.Id = "c" + dto.Id;
        }


        public TrafficIncident(ParkingLotDto dto)
        {
            this.Type = TrafficIncidentType.ParkingLot;
            this.Location = new Coordinate(dto.Location.CoordinateList[1], dto.Location.CoordinateList[0]);
            // Area and development go on two lines, and the lot count is stored as text in
            // Disclaimer.
            this.Description = dto.Area + "\n" + dto.Development;
            this.Disclaimer = Convert.ToString(dto.Lots);

            this.IsOfficial = true;

            this.Id = "p"+dto.Id;
        }


        public DateTime ReportedTime { get; set; }

        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }

        public bool UserHasVoted { get; set; }

        public string City { get; set; }

        public string Description { get; set; }

        public string Disclaimer { get; set; }

        public string CameraTitle
        {
            get 
            {
                // With no description, the disclaimer is shown in parentheses; for a parking lot
                // this gives the lot count, e.g. "(12)".
                if (string.IsNullOrEmpty(Description))
                    return "(" + Disclaimer + ")";
                else
                    return Description;   
            }
        }

        public string DescriptionShort
        {
            get 
            {
                if (Description != null)
                {
                    // Text longer than 50 characters is cut: a 60-character description gives its
                    // first 50 characters plus "...", 53 in all. A null description gives an empty
                    // string.
                    if (Description.Length > 50)
                        return Description.Substring(0, 50) + "...";
                    else
                        return Description;
                }
                else
                    return "";
            }
        }

        public bool IsOfficial { get; set; }

        public TrafficIncidentType Type { get; set; }

        public Coordinate Location { get; set; }

        public string ReportedBy { get; set; }

        public int Score { get; set; }

        public float HeadingDirection { get; set; }
        public string HeadingDirectionString { get; set; }

        public string Url { get; set; }
        public int RefreshInterval { get; set; }
        public string Id { get; set; }
    }
}
