#version 330 core
// Phong lighting: ambient, diffuse and specular parts of lightColor applied to objectColor.
in vec3 FragPos;
in vec3 Normal;

uniform vec3 objectColor;
uniform vec3 lightColor;
uniform int shininess;
uniform vec3 lightPos;
uniform vec3 viewPos;

out vec4 FragColor;

void main()
{
    vec3 ambient = 0.6 * lightColor;

    vec3 norm = normalize(Normal);
    vec3 lightDir = normalize(lightPos - FragPos);
    vec3 diffuse = max(dot(norm, lightDir), 0.0) * lightColor;

    vec3 viewDir = normalize(viewPos - FragPos);
    vec3 reflectDir = reflect(-lightDir, norm);
    vec3 specular = 0.3 * pow(max(dot(viewDir, reflectDir), 0.0), float(shininess)) * lightColor;

    FragColor = vec4(min(ambient + diffuse + specular, vec3(1.0)) * objectColor, 1.0);
}
