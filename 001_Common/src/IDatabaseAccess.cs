/*
 * Defines a data-access contract with step-by-step lookups from schemes to companies, districts,
 * training centers and cameras, plus full camera listings, recording paths, a user-context setter,
 * database context access and stream proxy health posting.
 */
using Common.Repositories;
using Common.Repositories.Models;

namespace Common;

public interface IDatabaseAccess
{
    List<Scheme> GetSchemes();
    List<Company> GetCompanies(string SchemeName);
    List<String> GetDistricts(int CompanyId);
    List<TrainingCenter> GetTrainingCenters(
      string Scheme, int CompanyId, string District);
    List<Camera> GetCameras(int CenterId);
    List<Camera> AllCameras();
    List<AllCameras> GetAllCamerasView();
    List<string> GetRecordingPaths(string camId, int centerId);
    Camera GetCameraById(string camId);
    void SetUserContext(string email);
    LorvetixCamStreamsContext GetNewContext();
    LorvetixCamStreamsContext Context { get; }

    void PostStreamProxyHealth(string uid);

}
