/*
 * Works out which schemes, companies, training centers, cameras and recording folders the current
 * user may see, and reads them through an Entity Framework context. SetUserContext stores the
 * email, and each public query then rebuilds the user's access from the AccessPermissions and
 * Superusers tables via accessibleObjects before filtering its own results. Access rows are
 * widened through AllCameraView, which flattens every camera into its center, company and scheme.
 * Superusers bypass these filters. The parameterless constructor uses the InMemoryDbContext
 * instance instead of SQL Server.
 */
using Common.Repositories.Models;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Common.Repositories;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System.Linq;

namespace Common
{
    public class DatabaseAccess : IDatabaseAccess
    {
        /// <summary>
        /// Shared by every query here; the SQL Server constructor creates it once, so all calls on
        /// one instance share its change tracking.
        /// </summary>
        LorvetixCamStreamsContext context;
        /// <summary>
        /// Empty until SetUserContext is called, so no AccessPermissions row matches it and queries
        /// only return data to superusers.
        /// </summary>
        string userEmail = string.Empty;
        string connectionString = string.Empty;
        const string scheme_access = "scheme";
        const string company_access = "company";
        const string center_access = "center";
        public DatabaseAccess(string connectionString)
        {
            this.connectionString = connectionString;
            context = GetNewContext();
        }
        public DatabaseAccess()
        {
            context = InMemoryDbContext.GetInstance();
        }

        /// <summary>
        /// Builds a fresh SQL Server context from the stored connection string, which stays empty
        /// on the in-memory path.
        /// </summary>
        public LorvetixCamStreamsContext GetNewContext()
        {
            DbContextOptionsBuilder<LorvetixCamStreamsContext> optionsBuilder = new DbContextOptionsBuilder<LorvetixCamStreamsContext>();
            optionsBuilder.UseSqlServer(connectionString);
            return new LorvetixCamStreamsContext(optionsBuilder.Options);
        }
        public void SetUserContext(string email)
        {
            userEmail = email;
        }
        /// <summary>
        /// Reads the whole Superusers table on every evaluation and compares emails
        /// case-insensitively.
        /// </summary>
        private bool isSuperAdmin
        {
            get
            {
                return superUsers.Any(m => m.Email.ToLower().Equals(userEmail.ToLower()));
            }
        }
        private List<AccessPermission> accessPermissions { get { return context.AccessPermissions.ToList(); } }
        private List<Superuser> superUsers { get { return context.Superusers.ToList(); } }
        /// <summary>
        /// Merges live cameras with cameras that only exist in ArchivedCamRecordings, then joins
        /// the result in memory to center, company, scheme mapping and scheme. Inner joins drop
        /// cameras with no matching center, company, mapping or scheme. A company mapped to two
        /// schemes yields two rows per camera. A live camera with no center gets center id 0.
        /// </summary>
        List<AllCameras> AllCameraView()
        {
            return context.Cameras.Select(m => new
            {
                m.Id,
                m.Name,
                TrainingCenterId = m.TrainingCenterId ?? 0,
            }).ToList().Union(context.ArchivedCamRecordings.Select(m => new
            {
                Id = m.CameraId,
                Name = m.CamName,
                TrainingCenterId = m.CenterId
            }).Distinct().ToList()
            ).ToList()
            .Join(context.TrainingCenters, c => c.TrainingCenterId, tc => tc.Id, (c, tc) => new
            {
                c,
                tc
            }).Join(context.Companies, b => b.tc.CompanyId, c2 => (int?)c2.Id, (b, c2) => new
            {
                b,
                c2
            }).Join(context.SchemeCompanyMappings, b => b.c2.Id, scm => scm.CompanyId, (b, scm) => new
            {
                b,
                scm
            }).Join(context.Schemes, b => b.scm.SchemeName, s => s.Name, (b, s) => new AllCameras
            {
                CameraId = b.b.b.c.Id,
                CameraName = b.b.b.c.Name,
                CenterAddress = b.b.b.tc.Address,
                CenterDistricts = b.b.b.tc.District,
                CenterId = b.b.b.tc.Id,
                CenterName = b.b.b.tc.CenterName,
                CompanyAddress = b.b.c2.Address,
                CompanyId = b.b.c2.Id,
                CompanyName = b.b.c2.Name,
                Scheme = s.Name,
                SchemeSortOrder = s.Sort
            }).ToList();
        }

        public List<Camera> AllCameras()
        {
            return context.Cameras.ToList();
        }

        public LorvetixCamStreamsContext Context { get => context; }

        /// <summary>
        /// An access row grants a whole scheme, company or center. The OR predicate keeps any
        /// flattened camera row matching one grant, and the distinct schemes, companies and centers
        /// of those rows become the result. For example, a single company grant for company 4 also
        /// yields every scheme and center reached through company 4's cameras.
        /// </summary>
        AccessibleObjects accessibleObjects(string Email)
        {
            AccessibleObjects accessibleObjects = new AccessibleObjects();
            string[] schemes = accessPermissions.Where(m => m.Type == scheme_access && (m.Email.ToLower() == Email.ToLower())).Select(m => m.Value).ToArray();
            // A null Value becomes 0. A non-numeric Value makes int.Parse throw a FormatException.
            int[] companies = accessPermissions.Where(m => m.Type == company_access && (m.Email.ToLower() == Email.ToLower())).Select(m => int.Parse(m.Value ?? "0") ).ToArray();
            int[] centers = accessPermissions.Where(m => m.Type == center_access && (m.Email.ToLower() == Email.ToLower())).Select(m => int.Parse(m.Value ?? "0")).ToArray();
            var predicate = PredicateBuilder.New<AllCameras>();
            predicate = predicate.Or(m => schemes.Contains(m.Scheme));
            predicate = predicate.Or(m => companies.Contains(m.CompanyId));
            predicate = predicate.Or(m => centers.Contains(m.CenterId));
            // The predicate lambda captures the schemes variable itself, so reassigning it here
            // still narrows the scheme grants used at evaluation below.
            if(!new string[] { "owner@mail.example", "services@mail.example" }.Contains(userEmail??"NA"))
            {
                schemes = schemes.Where(m => m.DoesntStartsWith("test")).ToArray();
            }
            var allcameralist = AllCameraView().Where(predicate).ToList();
            accessibleObjects.Schemes = allcameralist.Select(m => m.Scheme).Distinct().ToArray();
            accessibleObjects.Companies = allcameralist.Select(m => m.CompanyId).Distinct().ToArray();
            accessibleObjects.Centers = allcameralist.Select(m => m.CenterId).Distinct().ToArray();
            return accessibleObjects;
        }

        List<Scheme> GetSchemesForCompanies(int[] companyIds)
        {
            return context.SchemeCompanyMappings.Where(m => companyIds.Contains(m.CompanyId)).Select(m => m.SchemeName).Distinct().
                Join(context.Schemes, m => m, n => n.Name, (m, n) => n).ToList();
        }

        List<Scheme> GetSchemesForTrainingCenters(int[] centerIds)
        {
            // Left as an unexecuted query so it composes into the mapping query below.
            var companyIds = context.TrainingCenters.Where(m => centerIds.Contains(m.Id)).Select(m => m.CompanyId).Distinct();
            return context.SchemeCompanyMappings.Where(m => companyIds.Contains(m.CompanyId)).Select(m => m.SchemeName).Distinct().
                Join(context.Schemes, m => m, n => n.Name, (m, n) => n).ToList();
        }

        /// <summary>
        /// Not filtered by the user's access, and null districts come back as empty strings.
        /// </summary>
        public List<string> GetDistricts(int CompanyId)
        {
            return context.TrainingCenters.Where(m => m.CompanyId == CompanyId).Select(m => m.District ?? "").Distinct().ToList();
        }

        public List<Scheme> GetSchemes()
        {
            var access = accessibleObjects(userEmail);
            string[] schemes = access.Schemes;
            return context.Schemes.Where(m => isSuperAdmin || schemes.Contains(m.Name)).OrderBy(s => s.Sort).ToList();
        }

        /// <summary>
        /// Refuses the whole scheme unless it is among the user's derived schemes; otherwise
        /// returns only the mapped companies the user can reach, as new Company objects carrying
        /// just Id and Name.
        /// </summary>
        public List<Company> GetCompanies(string SchemeName)
        {
            var access = accessibleObjects(userEmail);
            bool canAccessScheme = isSuperAdmin || access.Schemes.Contains(SchemeName);
            int[] companies = access.Companies;
            if (!canAccessScheme)
                return new List<Company>();
            return context.SchemeCompanyMappings.Where(m => isSuperAdmin || companies.Contains(m.CompanyId)).Where(m => m.SchemeName == SchemeName)
                .Join(context.Companies, m => m.CompanyId, n => n.Id, (m, n) => new Company
                {
                    Id = n.Id,
                    Name = n.Name
                }).ToList();
        }

        /// <summary>
        /// The entry check passes on either the scheme or the company, but results are always
        /// limited to the user's derived centers. With a scheme, companies come from GetCompanies
        /// and are narrowed to CompanyId when positive. With no scheme, a positive CompanyId
        /// filters by company, and by District when given. For example, an empty scheme, company 5
        /// and a null District returns every permitted center of company 5. With neither, the
        /// result is empty.
        /// </summary>
        public List<TrainingCenter> GetTrainingCenters(string Scheme, int CompanyId, string District)
        {
            var access = accessibleObjects(userEmail);
            bool access_allowed = isSuperAdmin || access.Schemes.Contains(Scheme) || access.Companies.Contains(CompanyId);
            if(!access_allowed)
            {
                return new List<TrainingCenter>();
            }
            var centers = access.Centers;
            var q = context.TrainingCenters.Where(m => isSuperAdmin || centers.Contains(m.Id));
            if (Scheme.IsNotNullOrEmpty())
            {
                var companies = GetCompanies(Scheme).Select(m => m.Id).ToArray();
                if (CompanyId > 0)
                {
                    companies = companies.Where(m => m == CompanyId).ToArray();
                }
                // Centers with no company use -1, which no company id matches.
                q = q.Where(m => companies.Contains(m.CompanyId??-1));
            }
            else if(CompanyId>0)
            {
                q = q.Where(m => m.CompanyId == CompanyId && m.District==(District??m.District));
            }
            else
            {
                q = (new List<TrainingCenter>()).AsQueryable();
            }
            q.ToList().ForEach(m=>{m.Company=null;});
            return q.ToList();
        }

        /// <summary>
        /// Returns enabled live cameras plus archived ones for the center. Archived entries are
        /// converted into Camera objects tagged "archived". Both parts are empty when the center is
        /// not permitted.
        /// </summary>
        public List<Camera> GetCameras(int CenterId)
        {
            var access = accessibleObjects(userEmail);
            bool allowed = isSuperAdmin || access.Centers.Contains(CenterId);
            List<Camera> validCams = allowed ? context.Cameras.Where(m => m.Enabled == true && m.TrainingCenterId == CenterId).ToList() : new List<Camera>();
            var archivedCams = context.ArchivedCams.Where(m => allowed && m.TrainingCenterId == CenterId).Select(m => new Camera()
            {
                Id = m.CameraId,
                Name = m.CamName,
                Tags = "archived",
                TrainingCenterId = CenterId
            }).ToList();
            return validCams.Concat(archivedCams).ToList();
        }

        /// <summary>
        /// Performs no access check and returns null when the camera id is unknown.
        /// </summary>
        public TrainingCenter? GetTrainingCenterFromCamera(string camId)
        {
            return context.Cameras.Where(m=>m.Id==camId).Include(m=>m.TrainingCenter).Select(m=>m.TrainingCenter).FirstOrDefault();
        }

        /// <summary>
        /// Returns an empty Camera rather than null when access is refused. An unknown id is
        /// checked as center 0.
        /// </summary>
        public Camera GetCameraById(string camId)
        {
            var access = accessibleObjects(userEmail);
            var cam = context.Cameras.FirstOrDefault(m => m.Id == camId);
            if (!(isSuperAdmin || access.Centers.Contains(cam?.TrainingCenterId??0)))
            {
                return (new Camera());
            }
            return cam;
        }

        /// <summary>
        /// The camera must belong to the center live, in ArchivedCams or in ArchivedCamRecordings,
        /// and the center must be permitted. Each active "prod" root then yields
        /// root/center/camera; for example, root "/rec", center 12 and camera "c7" give
        /// "/rec/12/c7" with Unix separators.
        /// </summary>
        public List<string> GetRecordingPaths(string camId, int centerId)
        {
            var access = accessibleObjects(userEmail);
            var camera = context.Cameras.FirstOrDefault(m => m.Id == camId);
            bool cameraInCenter = (camera != null && camera.TrainingCenterId == centerId)
                || context.ArchivedCams.Any(m => m.CameraId == camId && m.TrainingCenterId == centerId)
                || context.ArchivedCamRecordings.Any(m => m.CameraId == camId && m.CenterId == centerId);
            bool allowed = cameraInCenter && (isSuperAdmin || access.Centers.Contains(centerId));
            Console.WriteLine($"Acces-Allowed for {camId}: {allowed}");
            if (allowed)
            {
                string env = "prod";
                return context.RecordingPaths.Where(m => m.Active == true).Where(m => m.Env == env).Select(m => Path.Combine(m.Path, centerId.ToString(), camId)).ToList();
            }
            return new List<string>();
        }

        public List<AllCameras> GetAllCamerasView()
        {
            var access = accessibleObjects(userEmail);
            // Filters by derived schemes only, unlike the center checks used elsewhere.
            return AllCameraView().Where(m => isSuperAdmin || access.Schemes.Contains(m.Scheme)).ToList();
        }

        /// <summary>
        /// Records the local time at which a center, found by Uid, last reported in; unknown uids
        /// change nothing.
        /// </summary>
        public void PostStreamProxyHealth(string uid)
        {
            var trainingCenter=context.TrainingCenters.FirstOrDefault(m=>m.Uid==uid);
            if (trainingCenter != null)
            {
                trainingCenter.ProxyLastOnline = DateTime.Now;
                context.SaveChanges();
            }
        }
    }
}
