// Stand-in for AI ShieldNet's licence and sign-in server, the API that src/.env names as APP_API_URL.
// The real server can't be had here and is not rebuilt: this one answers both calls that Step2
// makes, POST login and GET get-company, with 401 Unauthorized. It refuses every sign-in, issues
// no token and reads no credentials, so the installer stops at "Username or password is incorrect."

var app = WebApplication.CreateBuilder(args).Build();

app.MapPost("/login", () => Results.Unauthorized());
app.MapGet("/get-company", () => Results.Unauthorized());

app.Run("http://localhost:5000");
